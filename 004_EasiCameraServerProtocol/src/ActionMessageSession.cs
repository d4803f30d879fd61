using System;

namespace EasiCamera.Server.Protocol
{
    /// <summary>
    /// The session of action message channel.
    /// </summary>
    public class ActionMessageSession : MessageSession
    {
        /// <summary>
        /// Gets or sets the application flag.
        /// The flag of specified client application.
        /// </summary>
        /// <value>The application flag.</value>
        public AppFlag AppFlag { get; set; }

        /// <summary>
        /// Gets the application version.
        /// </summary>
        public Version AppVersion { get; set; }

        /// <summary>
        /// Gets the identifier.
        /// The identifier of this app session.
        /// </summary>
        /// <value>The identifier.</value>
        public string Identifier { get; set; }
    }
}
