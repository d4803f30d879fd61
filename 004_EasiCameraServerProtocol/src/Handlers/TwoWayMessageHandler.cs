/*
 * Handles messages that can travel in either direction, choosing the route from the sender's
 * AppFlag.
 */
using Sytazo.Pipe.Protocol;
using EasiCamera.Server.Protocol.Messages;

namespace EasiCamera.Server.Protocol.Handlers
{
    internal abstract class TwoWayMessageHandler<TMessage> : EasiNoteMessageHandlerBase<TMessage> where TMessage : IMessage
    {
        /// <inheritdoc />
        public override void Handle(TMessage message, ActionMessageSession sender, MessageServer server, MessageChannel<ActionMessageSession> channel)
        {
            if (!IsValidMessage(message, sender, server, channel))
            {
                return;
            }

            // A message from VelsatecLink follows the inherited EasiNote steps, including the "0"
            // or "1" acknowledgement.
            if (sender.AppFlag == AppFlag.VelsatecLink)
            {
                var identifier = GetLatestEasiNoteIdentifier(server);
                if (string.IsNullOrEmpty(identifier))
                {
                    OnEasiNoteInactive(message, sender, server, channel);
                    return;
                }

                OnEasiNoteActive(message, sender, server, channel, identifier);
            }
            else if (sender.AppFlag == AppFlag.EasiCamera)
            {
                // A message from EasiCamera goes to all VelsatecLink sessions with no
                // acknowledgement. Any other flag, including Unknow, is ignored.
                channel.DistributeMessage(message, session => session.AppFlag == AppFlag.VelsatecLink);
            }
        }
    }
}
