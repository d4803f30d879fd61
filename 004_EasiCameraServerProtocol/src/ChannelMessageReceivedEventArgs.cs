using System;
using Sytazo.Pipe.Protocol;

namespace EasiCamera.Server.Protocol
{
    /// <summary>
    /// Provide message channel message received event data.
    /// </summary>
    public class ChannelMessageReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the sesion.
        /// </summary>
        /// <value>The sesion.</value>
        public MessageSession Session { get; private set; }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public IMessage Message { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelMessageReceivedEventArgs"/> class.
        /// </summary>
        /// <param name="session">Session.</param>
        /// <param name="message">Message.</param>
        public ChannelMessageReceivedEventArgs(MessageSession session, IMessage message)
        {
            // Session is the connection the message arrived on, so a handler can reply through it.
            // Both values are stored as given, with no null check.
            Session = session;
            Message = message;
        }
    }
}
