/*
 * Runs the message server on a system-picked port and talks to it in two ways. Peer wraps the
 * program's ActionMessageClient, which connects, starts, sends a handshake and queues chosen
 * incoming message types. RawConnect, Frame and RawReceive drive a bare socket to send and read
 * frames byte by byte. Dispose closes every peer before it turns the heartbeat off and closes the
 * server.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EasiCamera.Server.Protocol;
using EasiCamera.Server.Protocol.Messages;
using Sytazo.IO;
using Sytazo.Pipe.Protocol;
using Xunit;

namespace EasiCamera.Tests.Protocol
{
    /// <summary>
    /// 004's server and clients over 127.0.0.1, set up as 005's CommunicationService sets them up
    /// (heartbeat on at 500 ms), on a port the system picks.
    /// </summary>
    public class MessageServerTests : IDisposable
    {
        /// <summary>
        /// ActionPort 0 lets the system pick the port; tests read it from
        /// ActionChannel.ListeningPort.
        /// </summary>
        private readonly MessageServer _server = new MessageServer { ActionPort = 0 };
        private readonly List<Peer> _peers = new List<Peer>();
        /// <summary>
        /// The reader and the queue are fields, so a partial frame or extra frames from one Receive
        /// carry over to the next RawReceive call.
        /// </summary>
        private readonly MessageReader _reader = new MessageReader();
        private readonly Queue<byte[]> _pending = new Queue<byte[]>();

        public MessageServerTests()
        {
            _server.InitServer();
            _server.ActionChannel.IsHeartbeat = true;
            _server.ActionChannel.HeartbeatInterval = 500;
            _server.Start();
        }

        public void Dispose()
        {
            _peers.ForEach(x => x.Client.Close());
            _server.ActionChannel.IsHeartbeat = false;
            _server.Close();
        }

        [Fact]
        public void Handshake_RegistersClient_AndNewLinkIsSentServerContacted()
        {
            var link = Connect("VelsatecLink", "3.0.2");

            // A 3.0.2 link gets ServerContacted first. Its session then carries the flag and
            // version from its handshake and a nonempty identifier.
            Assert.IsType<ServerContactedMessage>(link.Next());
            var session = _server.ActionChannel.GetSessions().Single();
            Assert.Equal(AppFlag.VelsatecLink, session.AppFlag);
            Assert.Equal(new Version(3, 0, 2), session.AppVersion);
            Assert.False(string.IsNullOrEmpty(session.Identifier));
        }

        [Fact]
        public void Handshake_OfOlderLink_IsNotAnswered()
        {
            var link = Connect("VelsatecLink", "3.0.1");
            // A 3.0.1 link gets no ServerContacted: the first message it sees is the answer to
            // this later request.
            link.Client.SendMessage(new RequestNoteInfoMessage());

            Assert.IsType<ResponseNoteInfoMessage>(link.Next());
        }

        [Fact]
        public void Request_IsAnswered_AndPassedOnToActiveApp()
        {
            // The app connects first and is waited for, so the request has a registered EasiCamera
            // session to be passed on to.
            var app = ConnectApp();
            var link = Connect("VelsatecLink", "3.0.1");

            link.Client.SendMessage(new RequestMessage());

            Assert.Equal("1", Assert.IsType<ResponseMessage>(link.Next()).Code);
            Assert.IsType<RequestMessage>(app.Next());
        }

        [Fact]
        public void InsertPictures_WithExistingFiles_IsAnsweredAndPassedOn()
        {
            var file = Path.GetTempFileName();
            var app = ConnectApp();
            var link = Connect("VelsatecLink", "3.0.1");

            link.Client.SendMessage(new InsertPicturesMessage { FilePaths = { file } });

            Assert.Equal("1", Assert.IsType<ResponseMessage>(link.Next()).Code);
            Assert.Equal(new[] { file }, Assert.IsType<InsertPicturesMessage>(app.Next()).FilePaths);
            File.Delete(file);
        }

        [Fact]
        public void InsertPictures_WithMissingFile_IsDropped()
        {
            var file = Path.GetTempFileName();
            var app = ConnectApp();
            var link = Connect("VelsatecLink", "3.0.1");

            link.Client.SendMessage(new InsertPicturesMessage { FilePaths = { file, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) } });
            // The note info request acts as a marker: once its answer arrives, the picture message
            // has been handled. The app must then receive nothing within 500 ms.
            link.Client.SendMessage(new RequestNoteInfoMessage());

            Assert.IsType<ResponseNoteInfoMessage>(link.Next());
            Assert.False(app.Received.TryTake(out _, 500));
            File.Delete(file);
        }

        [Fact]
        public void RequestNoteInfo_IsAnsweredWithVersion()
        {
            var link = Connect("VelsatecLink", "3.0.1");

            link.Client.SendMessage(new RequestNoteInfoMessage());

            Assert.NotEqual(new Version(0, 0, 0, 0), Assert.IsType<ResponseNoteInfoMessage>(link.Next()).AppVersion);
        }

        [Fact]
        public void ClientThatGoesAway_IsDroppedByHeartbeat_AndRaisesDisconnected()
        {
            var disconnected = new ManualResetEventSlim();
            // The handler removes the session itself, and the empty session list checked below
            // depends on that.
            _server.ActionChannel.OnChannelSessionDisconnected += (sender, args) =>
            {
                _server.ActionChannel.RemoveSession(args.Session);
                disconnected.Set();
            };
            var link = Connect("VelsatecLink", "3.0.1");
            // Waiting here makes sure the session was registered before the socket closes, so
            // there is a session to drop.
            WaitUntil(() => _server.ActionChannel.GetSessions().Any(x => x.AppFlag == AppFlag.VelsatecLink));

            link.Client.Close();

            Assert.True(disconnected.Wait(5000));
            Assert.Empty(_server.ActionChannel.GetSessions());
        }

        [Fact]
        public void FrameSplitAcrossReads_AndFramesJoinedInOneRead_AreAllHandled()
        {
            using (var socket = RawConnect())
            {
                var request = Frame(new RequestNoteInfoMessage());
                // The first three bytes go alone, and the sleep lets them arrive in their own
                // read. The second send carries the rest plus a whole second frame, so one read
                // holds the end of one frame and all of the next.
                socket.Send(request.Take(3).ToArray());
                Thread.Sleep(200);
                socket.Send(request.Skip(3).Concat(request).ToArray());

                Assert.IsType<ResponseNoteInfoMessage>(RawReceive(socket));
                Assert.IsType<ResponseNoteInfoMessage>(RawReceive(socket));
            }
        }

        [Fact]
        public void PayloadWithUnknownId_IsSkipped_AndConnectionGoesOn()
        {
            using (var socket = RawConnect())
            {
                var unknown = new BytesBuilder();
                // The payload is the 4-byte id 999 (from BitConverter, in machine byte order)
                // followed by an empty JSON object. The frame after it in the same send must still
                // be answered.
                unknown.AppendWithLength(BitConverter.GetBytes(999).Concat(new byte[] { (byte)'{', (byte)'}' }).ToArray());
                socket.Send(unknown.ToBytes().Concat(Frame(new RequestNoteInfoMessage())).ToArray());

                Assert.IsType<ResponseNoteInfoMessage>(RawReceive(socket));
            }
        }

        [Fact]
        public void Start_OnTakenPort_Throws_AndRetryOnPortZeroListens()
        {
            var taken = new TcpListener(IPAddress.Loopback, 0);
            taken.Start();
            var server = new MessageServer { ActionPort = ((IPEndPoint)taken.LocalEndpoint).Port };
            server.InitServer();
            try
            {
                Assert.Equal(10048, Assert.Throws<SocketException>(() => server.Start()).ErrorCode);

                // Port 0 and a second InitServer let the same server instance start again, this
                // time on a free port.
                server.ActionPort = 0;
                server.InitServer();
                server.Start();

                Assert.NotEqual(0, server.ActionChannel.ListeningPort);
                var link = new Peer(server.ActionChannel.ListeningPort, "VelsatecLink", "3.0.2");
                Assert.IsType<ServerContactedMessage>(link.Next());
                link.Client.Close();
            }
            finally
            {
                taken.Stop();
                server.Close();
            }
        }

        private Peer Connect(string appName, string version)
        {
            var peer = new Peer(_server.ActionChannel.ListeningPort, appName, version);
            _peers.Add(peer);
            return peer;
        }

        private Peer ConnectApp()
        {
            var app = Connect("EasiCamera", "0.0.0.0");
            // Returns only once the server lists an EasiCamera session, so messages sent after
            // this have an app to go to.
            WaitUntil(() => _server.ActionChannel.GetSessions().Any(x => x.AppFlag == AppFlag.EasiCamera));
            return app;
        }

        private static void WaitUntil(Func<bool> condition)
        {
            // Polls every 20 ms for up to five seconds, then checks the condition once more so
            // that a timeout fails the test.
            var deadline = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < deadline)
            {
                Thread.Sleep(20);
            }
            Assert.True(condition());
        }

        private static IMessageParser Parser()
        {
            // Each call builds a new loader over the server's assembly. Frame and RawReceive use
            // it to turn messages into payload bytes and back.
            var loader = new MessageLoader();
            loader.TryLoad(typeof(MessageServer).Assembly);
            var parser = new BasicMessageParser();
            parser.SetLoader(loader);
            return parser;
        }

        private static byte[] Frame(IMessage message)
        {
            var builder = new BytesBuilder();
            builder.AppendWithLength(Parser().ParseData(message));
            return builder.ToBytes();
        }

        private System.Net.Sockets.Socket RawConnect()
        {
            // NoDelay sends each small write at once, and the 5 s receive timeout keeps a silent
            // server from hanging the test.
            var socket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { NoDelay = true, ReceiveTimeout = 5000 };
            socket.Connect(IPAddress.Loopback, _server.ActionChannel.ListeningPort);
            return socket;
        }

        /// <summary>
        /// Reads until one whole frame (heartbeats skipped) has come in; each test uses one raw socket.
        /// </summary>
        private IMessage RawReceive(System.Net.Sockets.Socket socket)
        {
            var buffer = new byte[4096];
            var deadline = DateTime.Now.AddSeconds(5);
            while (_pending.Count == 0)
            {
                // The deadline is checked before each Receive; a read that brings no whole frame
                // loops again, and a null from Read counts as no frames.
                Assert.True(DateTime.Now < deadline);
                var count = socket.Receive(buffer);
                foreach (var frame in _reader.Read(buffer.Take(count).ToArray()) ?? Enumerable.Empty<MessageFrame>())
                {
                    _pending.Enqueue(frame.MessageData);
                }
            }
            // One queued payload is parsed per call; any others stay queued for the next call.
            return Parser().ParseMessage(_pending.Dequeue());
        }

        /// <summary>
        /// A client as the program makes one: ActionMessageClient, Init, Connect, Start, handshake.
        /// </summary>
        private sealed class Peer
        {
            public readonly ActionMessageClient Client = new ActionMessageClient();
            public readonly BlockingCollection<IMessage> Received = new BlockingCollection<IMessage>();

            public Peer(int port, string appName, string version)
            {
                Client.Init();
                // The handlers are registered before Connect and Start, so they are in place when
                // the reply to the handshake comes.
                On<ServerContactedMessage>();
                On<ResponseMessage>();
                On<ResponseNoteInfoMessage>();
                On<RequestMessage>();
                On<InsertPicturesMessage>();
                Assert.True(Client.Connect("127.0.0.1", port));
                Client.Start();
                Client.SendMessage(new AppHandshakeMessage { AppName = appName, AppVersion = Version.Parse(version) });
            }

            public IMessage Next()
            {
                Assert.True(Received.TryTake(out var message, 5000));
                return message;
            }

            private void On<T>() where T : IMessage
            {
                Client.Register<T>((sender, args) => Received.Add(args.Message));
            }
        }
    }
}
