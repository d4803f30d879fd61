// Stand-in for the EasiNote server (EasiNote.Server.Protocol) that EasiCamera connects to on
// 127.0.0.1:3123: Sytazo.Pipe framing, answers the server-info and note-info requests with its
// configured versions, and keeps the pictures and activations it is sent.
using System;
using System.Collections.Generic;
using System.Threading;
using EasiNote.Server.Protocol.Messages;
using Sytazo.IO;
using Sytazo.Pipe.Protocol;
using Sytazo.Pipe.Socket;

namespace EasiNote.Server.Protocol
{
    public class EasiNoteServer
    {
        private readonly AsyncSocketListener _listener;
        private readonly BasicMessageParser _parser = new BasicMessageParser();
        private readonly List<ISocketClient> _sessions = new List<ISocketClient>();
        private readonly List<string> _pictures = new List<string>();
        private int _activations;

        /// <param name="noteVersion">0.0.0.0 answers that EasiNote itself is not running.</param>
        /// <param name="port">0 lets the system choose; read <see cref="Port"/> after Start.</param>
        public EasiNoteServer(Version serverVersion, Version noteVersion, int port = 3123)
        {
            ServerVersion = serverVersion;
            NoteVersion = noteVersion;
            var loader = new MessageLoader();
            loader.TryLoad(typeof(EasiNoteServer).Assembly);
            _parser.SetLoader(loader);
            _listener = new AsyncSocketListener(port, 10);
            _listener.OnSessionAccepted += HandleSessionAccepted;
        }

        public Version ServerVersion { get; }

        public Version NoteVersion { get; }

        public int Port => _listener.Port;

        /// <summary>
        /// The file paths of the InsertPicture messages received so far, in order.
        /// </summary>
        public IList<string> Pictures
        {
            get
            {
                lock (_pictures)
                {
                    return _pictures.ToArray();
                }
            }
        }

        public int Activations => _activations;

        public void Start()
        {
            _listener.Start();
        }

        public void Close()
        {
            _listener.Close();
            lock (_sessions)
            {
                _sessions.ForEach(x => x.Close());
            }
        }

        private void HandleSessionAccepted(object sender, SocketChannelSessionAcceptedEventArgs e)
        {
            var session = e.Session;
            var reader = new MessageReader();
            lock (_sessions)
            {
                _sessions.Add(session);
            }
            session.OnDataReceived += (s, args) =>
            {
                foreach (var frame in reader.Read(args.Data) ?? new MessageFrame[0])
                {
                    Handle(session, _parser.ParseMessage(frame.MessageData));
                }
            };
            session.Start();
        }

        private void Handle(ISocketClient session, IMessage message)
        {
            switch (message)
            {
                case RequestServerInfoMessage _:
                    Send(session, new ResponseServerInfoMessage { Version = ServerVersion });
                    break;
                case RequestNoteInfo2Message _:
                    Send(session, new ResponseNoteInfo2Message { Version = NoteVersion });
                    break;
                case InsertPictureMessage picture:
                    lock (_pictures)
                    {
                        _pictures.Add(picture.FilePath);
                    }
                    break;
                case ActivateEasiNoteMessage _:
                    Interlocked.Increment(ref _activations);
                    break;
            }
        }

        private void Send(ISocketClient session, IMessage message)
        {
            var builder = new BytesBuilder();
            builder.AppendWithLength(_parser.ParseData(message));
            session.TrySendData(builder.ToBytes());
        }
    }
}
