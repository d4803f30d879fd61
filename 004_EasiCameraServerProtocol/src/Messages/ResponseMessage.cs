/*
 * Exposes the response code as parameter slot 0; an absent slot reads as an empty string.
 */
using Sytazo.Pipe.Protocol;

namespace EasiCamera.Server.Protocol.Messages
{
    /// <summary>
    /// Response message.
    /// </summary>
    [MessageAttribute(MessageIds.Response)]
    public class ResponseMessage : ParametersMessage
    {
        public string Code
        {
            get => GetParameter(0);
            set => SetParameter(value, 0);
        }
    }
}
