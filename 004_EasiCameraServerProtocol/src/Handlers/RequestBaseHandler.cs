/*
 * Base for request handlers whose Handle repeats the inherited steps: validate, resolve the latest
 * EasiNote identifier, then call the inactive or active hook.
 */
using Sytazo.Pipe.Protocol;
using EasiCamera.Server.Protocol.Messages;

namespace EasiCamera.Server.Protocol.Handlers
{
    /// <inheritdoc />
    /// <summary>
    /// 统一处理 EasiCamera 请求的对方, 只负责发出请求, 不负责处理请求
    /// </summary>
    internal abstract class RequestBaseHandler<T> : EasiNoteMessageHandlerBase<T> where T : IMessage
    {
        /// <inheritdoc />
        public override void Handle(T message, ActionMessageSession sender, MessageServer server, MessageChannel<ActionMessageSession> channel)
        {
            // Validation runs first, so an invalid request gets no reply.
            if (!IsValidMessage(message, sender, server, channel))
            {
                return;
            }

            // An empty identifier leads to OnEasiNoteInactive, which by default replies with code
            // "0".
            var identifier = GetLatestEasiNoteIdentifier(server);
            if (string.IsNullOrEmpty(identifier))
            {
                OnEasiNoteInactive(message, sender, server, channel);
                return;
            }

            OnEasiNoteActive(message, sender, server, channel, identifier);
        }
    }
}
