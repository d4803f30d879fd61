/*
 * Base for response handlers that skip EasiNote lookup and send each valid message back to the
 * VelsatecLink side.
 */
using Sytazo.Pipe.Protocol;

namespace EasiCamera.Server.Protocol.Handlers
{
    /// <inheritdoc />
    /// <summary>
    /// 统一处理 EasiCamera 响应对方的消息, 负责生成响应并发送, 不负责处理请求
    /// </summary>
    internal abstract class ResponseBaseHandler<T> : EasiNoteMessageHandlerBase<T> where T : IMessage
    {
        /// <inheritdoc />
        public override void Handle(T message, ActionMessageSession sender, MessageServer server, MessageChannel<ActionMessageSession> channel)
        {
            if (!IsValidMessage(message, sender, server, channel))
            {
                return;
            }

            // Every session flagged VelsatecLink receives the message, and the sender gets no
            // acknowledgement.
            channel.DistributeMessage(message, session => session.AppFlag == AppFlag.VelsatecLink);
        }
    }
}
