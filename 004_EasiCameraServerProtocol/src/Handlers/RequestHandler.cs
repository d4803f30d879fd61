using EasiCamera.Server.Protocol.Messages;

namespace EasiCamera.Server.Protocol.Handlers
{
    /// <summary>
    /// 处理白板应用的请求
    /// </summary>
    internal class RequestHandler : EasiNoteMessageHandlerBase<RequestMessage>
    {
    }
}
