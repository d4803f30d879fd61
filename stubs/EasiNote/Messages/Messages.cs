// Stand-in for the EasiNote protocol's messages (EasiNote.Server.Protocol.Messages) that
// EasiCamera sends to the EasiNote server and reads back, as DataContract JSON bodies.
using System;
using System.Runtime.Serialization;
using Sytazo.Pipe.Protocol;

namespace EasiNote.Server.Protocol.Messages
{
    /// <summary>
    /// Names the app that has connected; the server does not answer it.
    /// </summary>
    [DataContract]
    [Message(MessageIds.AppHandshake)]
    public class AppHandshakeMessage : JsonBodyMessage
    {
        [DataMember]
        public string AppName { get; set; }
    }

    [DataContract]
    [Message(MessageIds.RequestServerInfo)]
    public class RequestServerInfoMessage : JsonBodyMessage
    {
    }

    /// <summary>
    /// The server's version.
    /// </summary>
    [DataContract]
    [Message(MessageIds.ResponseServerInfo)]
    public class ResponseServerInfoMessage : JsonBodyMessage
    {
        [DataMember]
        public Version Version { get; set; }
    }

    [DataContract]
    [Message(MessageIds.RequestNoteInfo2)]
    public class RequestNoteInfo2Message : JsonBodyMessage
    {
    }

    /// <summary>
    /// EasiNote's version; 0.0.0.0 when EasiNote itself is not running.
    /// </summary>
    [DataContract]
    [Message(MessageIds.ResponseNoteInfo2)]
    public class ResponseNoteInfo2Message : JsonBodyMessage
    {
        [DataMember]
        public Version Version { get; set; }
    }

    /// <summary>
    /// Inserts the picture file into the open note; Tag names the sending app.
    /// </summary>
    [DataContract]
    [Message(MessageIds.InsertPicture)]
    public class InsertPictureMessage : JsonBodyMessage
    {
        [DataMember]
        public string FilePath { get; set; }

        [DataMember]
        public string Tag { get; set; }
    }

    /// <summary>
    /// Brings EasiNote to the front.
    /// </summary>
    [DataContract]
    [Message(MessageIds.ActivateEasiNote)]
    public class ActivateEasiNoteMessage : JsonBodyMessage
    {
    }
}
