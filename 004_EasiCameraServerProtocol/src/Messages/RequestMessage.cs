using Sytazo.Pipe.Protocol;

namespace EasiCamera.Server.Protocol.Messages
{
    /// <summary>
    /// Request message.
    /// </summary>
    [MessageAttribute(MessageIds.Request)]
    public class RequestMessage : ParametersMessage
    {
    }
}
