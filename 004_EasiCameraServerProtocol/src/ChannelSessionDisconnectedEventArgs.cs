using System;

namespace EasiCamera.Server.Protocol
{
    /// <summary>
    /// Channel session disconnected event arguments.
    /// </summary>
    public class ChannelSessionDisconnectedEventArgs<TSession> : EventArgs where TSession : MessageSession, new()
    {
        /// <summary>
        /// Gets the session.
        /// </summary>
        /// <value>The session.</value>
        public TSession Session { get; private set; }

        /// <summary>
        /// Gets the channel.
        /// </summary>
        /// <value>The channel.</value>
        public MessageChannel<TSession> Channel { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelSessionDisconnectedEventArgs`1"/> class.
        /// </summary>
        /// <param name="session">Session.</param>
        /// <param name="channel">Channel.</param>
        public ChannelSessionDisconnectedEventArgs(TSession session, MessageChannel<TSession> channel)
        {
            // MessageChannel raises this before closing and removing the session, so handlers can
            // still read its state. Channel tells them which listener lost it.
            Session = session;
            Channel = channel;
        }
    }
}
