using System.Runtime.Serialization;
using Sytazo.Pipe.Protocol;

namespace EasiCamera.Server.Protocol.Messages
{
    /// <summary>
    /// The message to request note info.
    /// </summary>
    [DataContract]
    [Message(MessageIds.RequestNoteInfo)]
    public class RequestNoteInfoMessage : JsonBodyMessage
    {
    }
}
