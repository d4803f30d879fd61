using Sytazo.Pipe.Protocol;

namespace EasiCamera.Server.Protocol
{
    /// <summary>
    /// Marker of the channel message handlers, by which MessageServer loads them.
    /// </summary>
    public interface IChannelMessageHandler : IMessageHandler
    {
    }

    /// <inheritdoc />
    /// <summary>
    /// 消息处理接口
    /// </summary>
    /// <typeparam name="TMessage"></typeparam>
    public interface IChannelMessageHandler<in TMessage, TSession> : IChannelMessageHandler, IMessageHandler where TMessage : IMessage where TSession : MessageSession, new()
    {
        /// <summary>
        /// 处理消息
        /// </summary>
        /// <param name="message">需要处理的消息</param>
        /// <param name="sender">消息发送者</param>
        /// <param name="server">服务器实例</param>
        /// <param name="channel">管道要求</param>
        void Handle(TMessage message, TSession sender, MessageServer server, MessageChannel<TSession> channel);
    }
}
