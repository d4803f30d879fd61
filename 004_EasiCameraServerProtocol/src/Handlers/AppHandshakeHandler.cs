/*
 * Fills in the sender session from a handshake: the app name is matched case-insensitively to an
 * AppFlag and stored with the version and a fresh GUID identifier. An EasiCamera session becomes
 * the server's active app with a start time. A VelsatecLink session at 3.0.2 or later makes the
 * server send its product version to every VelsatecLink session.
 */
using System;
using System.Diagnostics;
using Sytazo.Pipe.Protocol;
using EasiCamera.Server.Protocol;
using EasiCamera.Server.Protocol.Messages;

namespace EasiCamera.Server.Protocol.Handlers
{
    /// <summary>
    /// App handshake handler.
    /// </summary>
    internal class AppHandshakeHandler : IChannelMessageHandler<AppHandshakeMessage, ActionMessageSession>
    {
        public void Handle(AppHandshakeMessage message, ActionMessageSession sender, MessageServer server, MessageChannel<ActionMessageSession> channel)
        {
			// An unknown app name leaves the session untouched and nothing is sent.
			if (!Enum.TryParse(message.AppName, true, out AppFlag appFlag))
			{
				return;
			}
			sender.AppFlag = appFlag;
            sender.AppVersion = message.AppVersion;
			sender.Identifier = Guid.NewGuid().ToString();

            if (sender.AppFlag == AppFlag.EasiCamera)
            {
                if(sender.AppVersion == new Version(0, 0, 0, 0))
                {
                    sender.AppVersion = new Version(3, 0, 0, 0);
                }
                server.ActionContext.ActiviteApp = sender.Identifier;
                if (!server.ActionContext.AppStartTimeDict.ContainsKey(sender.Identifier))
                {
                    server.ActionContext.AppStartTimeDict.Add(sender.Identifier, DateTime.Now);
                }
            }

            if (sender.AppFlag == AppFlag.VelsatecLink &&
                sender.AppVersion >= new Version(3, 0, 2))
            {
                server.ActionChannel.DistributeMessage(new ServerContactedMessage()
                {
                    AppVersion = FileInfoHelper.GetFileVersion(Process.GetCurrentProcess().MainModule.FileName)
                },
                    session => session.AppFlag == AppFlag.VelsatecLink);
            }
		}
    }
}
