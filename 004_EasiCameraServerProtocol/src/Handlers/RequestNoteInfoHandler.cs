/*
 * Answers a note-info request straight to the sender with a version number, rather than forwarding
 * it to EasiNote.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Sytazo.IO;
using EasiCamera.Server.Protocol.Messages;

namespace EasiCamera.Server.Protocol.Handlers
{
    /// <inheritdoc />
    /// <summary>
    /// 获取白板软件版本处理
    /// </summary>
    internal class RequestNoteInfoHandler : RequestBaseHandler<RequestNoteInfoMessage>
    {
        /// <inheritdoc />
        public override void Handle(RequestNoteInfoMessage message, ActionMessageSession sender, MessageServer server, MessageChannel<ActionMessageSession> channel)
        {
            if (!IsValidMessage(message, sender, server, channel))
            {
                return;
            }

            var identifier = GetLatestEasiNoteIdentifier(server);
            if (string.IsNullOrEmpty(identifier))
            {
                // When no EasiNote identifier can be resolved, the reply reports version 0.0.0.0.
                sender.TrySend(new ResponseNoteInfoMessage
                {
                    AppVersion = new Version(0, 0, 0, 0),
                });
                return;
            }

            // Otherwise the version is the file version of this process's entry assembly, not one
            // taken from the EasiNote session. Version.Parse throws if that string is null or not
            // in dotted numeric form.
            var appVersion = Version.Parse(FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion);
            Log.Info($"Respone camera info is {appVersion}");
            sender.TrySend(new ResponseNoteInfoMessage
            {
                AppVersion = appVersion,
            });
        }
    }
}
