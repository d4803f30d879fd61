using System.Runtime.Serialization;
using Sytazo.Pipe.Protocol;

namespace EasiCamera.Server.Protocol.Messages
{
    /// <summary>
    /// The message to response note info.
    /// </summary>
    [DataContract]
    [Message(MessageIds.ResponseNoteInfo)]
    public class ResponseNoteInfoMessage : JsonBodyMessage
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
            // Only AppVersion is carried, and this output is what the send and receive logs show.
            return $"{nameof(AppVersion)}:{AppVersion}";
        }
    }
}
