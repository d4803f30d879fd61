using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace EasiCamera.Server.Protocol.Messages
{
    /// <summary>
    /// The client info
    /// </summary>
    [DataContract]
    public class ClientInfo
    {
        /// <summary>
        /// Gets or sets the app name
        /// </summary>
        [DataMember]
        public string AppName { get; set; }

        /// <summary>
        /// Gets or sets the app version
        /// </summary>
        [DataMember]
        public System.Version AppVersion { get; set; }

        /// <inheritdoc/>
        public override string ToString()
        {
            // Returns the DataContract JSON of the runtime type as UTF-8 text. A derived type must
            // also be DataContract-serialisable.
            using (MemoryStream stream = new MemoryStream())
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(this.GetType());
                serializer.WriteObject(stream, this);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
