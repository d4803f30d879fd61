/*
 * Handles picture-insert requests through the inherited EasiNote routing.
 */
using System.IO;
using System.Linq;
using EasiCamera.Server.Protocol.Messages;

namespace EasiCamera.Server.Protocol.Handlers
{
    /// <summary>
    /// 插入图片处理
    /// </summary>
    internal class InsertPicturesHandler : EasiNoteMessageHandlerBase<InsertPicturesMessage>
    {
        /// <inheritdoc />
        protected override bool IsValidMessage(InsertPicturesMessage message, ActionMessageSession sender, MessageServer server,
            MessageChannel<ActionMessageSession> channel)
        {
            // Rejects a null list or any missing file. An empty list passes, because All is true
            // when there are no elements.
            return message.FilePaths != null && message.FilePaths.All(File.Exists);
        }
    }
}
