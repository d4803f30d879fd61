using EasiCamera.Server.Protocol.Messages;

namespace EasiCamera.Server.Protocol.Handlers
{
    /// <inheritdoc />
    /// <summary>
    /// 校验白板应用后回调处理者
    /// </summary>
    internal class ResponseNoteInfoHandler : ResponseBaseHandler<ResponseNoteInfoMessage>
    {
    }
}
