using System.Runtime.Serialization;
using Sytazo.Pipe.Protocol;

namespace EasiCamera.Server.Protocol.Messages
{
    /// <summary>
    /// The message contains basic info of server.
    /// </summary>
    [DataContract]
    [Message(MessageIds.ServerContacted)]
    public class ServerContactedMessage : JsonBodyMessage
    {
        /// <summary>
        /// Gets or sets the version of app.
        /// </summary>
        /// <value>The version.</value>
        [DataMember]
        public System.Version AppVersion { get; set; }

        /// <inheritdoc/>
        public override string ToString()
        {
            // The server sends this to VelsatecLink sessions. AppVersion carries the server
            // process's product version.
            return $"{nameof(AppVersion)}:{AppVersion}";
        }
    }
}
