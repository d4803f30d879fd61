/*
 * Runs ActionMessageClient against an in-process server on the loopback address. The client
 * connects, sends the handshake, starts receiving, requests server info and inserts a picture, and
 * each reply or recorded picture is awaited by polling. A second test closes the server first and
 * expects Connect to report failure instead of throwing.
 */
using System;
using System.Threading;
using EasiCamera.Server.Protocol;
using EasiNote.Server.Protocol;
using EasiNote.Server.Protocol.Messages;
using Xunit;

namespace EasiCamera.Tests.EasiNote
{
    /// <summary>
    /// 004's ActionMessageClient against the EasiNote server stand-in, in the order
    /// CommunicationService.SendMessage uses it.
    /// </summary>
    public class EasiNoteProtocolTests
    {
        [Fact]
        public void ServerInfoReplyReachesRegisteredHandler_AndPictureReachesServer()
        {
            // The last constructor argument is 0, and the test reads the port actually used from
            // server.Port.
            var server = new EasiNoteServer(new Version(2, 1, 0, 32), new Version(5, 1, 0, 0), 0);
            server.Start();
            var client = new ActionMessageClient();
            Version version = null;
            // The handler is registered before any message is sent, so the reply can't arrive
            // before anyone listens. It sets version on the receiving thread.
            client.Register<ResponseServerInfoMessage>((sender, args) => version = args.Message.Version);
            try
            {
                client.Init();
                Assert.True(client.Connect("127.0.0.1", server.Port));
                client.SendMessage(new AppHandshakeMessage { AppName = "EasiCamera" });
                // The handshake goes out before Start, and the info request after it.
                client.Start();
                client.SendMessage(new RequestServerInfoMessage());

                // Polls for up to 5 s, because the reply is handled asynchronously.
                Assert.True(SpinWait.SpinUntil(() => version != null, 5000));
                Assert.Equal(new Version(2, 1, 0, 32), version);
                // Even a synchronous send leaves the server to record the picture on its own
                // thread, so its list is polled too.
                client.SendMessageSync(new InsertPictureMessage { FilePath = "a.png", Tag = "EasiCamera" });
                Assert.True(SpinWait.SpinUntil(() => server.Pictures.Count == 1, 5000));
                Assert.Equal("a.png", server.Pictures[0]);
            }
            finally
            {
                // Closing both sides in finally frees the port even when an assertion fails.
                client.Close();
                server.Close();
            }
        }

        [Fact]
        public void Connect_WithNoServerListening_ReturnsFalse()
        {
            // Starting and then closing the server gives a port number with no listener behind it.
            var server = new EasiNoteServer(new Version(2, 1, 0, 32), new Version(5, 1, 0, 0), 0);
            server.Start();
            server.Close();
            var client = new ActionMessageClient();
            client.Init();

            Assert.False(client.Connect("127.0.0.1", server.Port));
        }
    }
}
