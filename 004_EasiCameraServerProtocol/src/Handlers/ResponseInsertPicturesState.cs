using EasiCamera.Server.Protocol.Messages;

namespace EasiCamera.Server.Protocol.Handlers
{
    /// <inheritdoc />
    /// <summary>
    /// 返回插入图像处理
    /// </summary>
    internal class ResponseInsertPicturesState : ResponseBaseHandler<ResponseInsertPicturesMessage>
    {
    }
}
