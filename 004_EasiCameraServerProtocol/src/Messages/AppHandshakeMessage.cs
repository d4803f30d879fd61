using System.Runtime.Serialization;
using Sytazo.Pipe.Protocol;

namespace EasiCamera.Server.Protocol.Messages
{
    /// <summary>
    /// App handshake message.
    /// </summary>
    [MessageAttribute(MessageIds.AppHandshake)]
	[DataContract]
	public class AppHandshakeMessage : JsonBodyMessage
	{
        /// <summary>
        /// Gets or sets the name of the app.
        /// </summary>
        /// <value>The name of the app.</value>
		[DataMember]
		public string AppName { get; set; }

        /// <summary>
        /// Gets or sets the app version.
        /// </summary>
        /// <value>The app version.</value>
		[DataMember]
		public System.Version AppVersion { get; set; }

        /// <summary>
        /// For debug
        /// </summary>
        /// <returns>The string.</returns>
		public override string ToString()
		{
			// Logged when the message is received. The handler matches AppName case-insensitively
			// against AppFlag names and ignores the message if nothing matches.
			return $"{nameof(AppName)}:{AppName}, {nameof(AppVersion)}:{AppVersion}";
		}
	}
}
