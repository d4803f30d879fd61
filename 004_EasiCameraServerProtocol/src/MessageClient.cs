using System;
using System.Net;
using System.Collections.Generic;
using Sytazo.IO;
using Sytazo.Pipe.Protocol;
using Sytazo.Pipe.Socket;

namespace EasiCamera.Server.Protocol
{
    /// <summary>
    /// Socket message transport. SetParser must be called before any send or receive, because
    /// packing and parsing both use the parser.
    /// </summary>
    public class MessageClient : IMessageClient, IMessagePipe, IDisposable
    {
        /// <summary>
        /// 32 * 1024 = 32768 bytes, the buffer size for the default AsyncSocketClient.
        /// </summary>
        private const int DefaultBufferSize = 32 * 1024;

        private IMessageParser _messageParser;
        private readonly IMessageReader _messageReader;

        /// <summary>
        /// Occurs when on received.
        /// </summary>
        public event EventHandler<MessageEventArgs> Received;

        /// <summary>
        /// Gets the remote ip.
        /// </summary>
        /// <value>The remote ip.</value>
        public string RemoteIp => SocketClient != null ? SocketClient.RemoteIp : "127.0.0.1";

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="MessageClient"/> is connected.
        /// </summary>
        /// <value><c>true</c> if is connected; otherwise, <c>false</c>.</value>
        public bool IsConnected { get; set; }

        /// <summary>
        /// Gets the socket client.
        /// </summary>
        /// <value>The socket client.</value>
        protected ISocketClient SocketClient { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageClient"/> class.
        /// </summary>
        public MessageClient()
            : this(new AsyncSocketClient(DefaultBufferSize))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageClient"/> class.
        /// </summary>
        /// <param name="client">Client.</param>
        public MessageClient(ISocketClient client)
        {
            _messageReader = new MessageReader();
            // Stays false until Connect or TryConnect succeeds, or an owner sets it.
            IsConnected = false;
            SocketClient = client;
        }

        public void SetParser(IMessageParser parser)
        {
            _messageParser = parser;
        }

        /// <summary>
        /// Like TryConnect, but discards the result; read IsConnected afterwards.
        /// </summary>
        public void Connect(string ip, int port)
        {
            IsConnected = TryConnect(ip, port);
        }

        /// <summary>
        /// Tries the connect.
        /// </summary>
        /// <returns><c>true</c>, if connect was tryed, <c>false</c> otherwise.</returns>
        /// <param name="ip">Ip.</param>
        /// <param name="port">Port.</param>
        public bool TryConnect(string ip, int port)
        {
            // IPAddress.Parse throws FormatException for text that is not an IP address; host
            // names are not resolved.
            IsConnected = SocketClient.TryConnect(IPAddress.Parse(ip), port);
            return IsConnected;
        }

        /// <summary>
        /// Starts receiving message.
        /// </summary>
        public void StartReceive()
        {
            // Removing before adding lets StartReceive be called again without HandleData running
            // twice per packet.
            SocketClient.OnDataReceived -= HandleData;
            SocketClient.OnDataReceived += HandleData;

            SocketClient.Start();
        }

        /// <summary>
        /// Close the communication channel.
        /// </summary>
        public void Close()
        {
            SocketClient.OnDataReceived -= HandleData;
            SocketClient.Close();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Sends message data to the server synchronized.
        /// </summary>
        /// <returns><c>true</c>, if send data sync was tryed, <c>false</c> otherwise.</returns>
        /// <param name="data">Data.</param>
        public bool TrySendDataSync(byte[] data)
        {
            // Returns false without touching the socket when not connected. The heartbeat relies
            // on this to treat unconnected sessions as gone.
            return IsConnected && SocketClient.SendDataSync(data);
        }

        /// <summary>
        /// Sends message to the server.
        /// </summary>
        /// <param name="message">Message.</param>
        public void TrySend(IMessage message)
        {
            // Logs the message's ToString, which is why message types override it.
            Log.Info($"Send message, message type is {message.GetType().Name}, content is {message}");
            var data = PackMessageData(message);
            SocketClient.TrySendData(data);
        }

        /// <summary>
        /// Sends message to the specified client synchronized.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="id">Identifier.</param>
        public void SendSync(IMessage message, string id)
        {
            var data = PackMessageData(message);
            SocketClient.SendDataSync(data);
        }

        /// <summary>
        /// Sends message to the specified client.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="id">Identifier.</param>
        public void Send(IMessage message, string id)
        {
            var data = PackMessageData(message);
            SocketClient.TrySendData(data);
        }

        /// <summary>
        /// Sends multiple messages to the specified client.
        /// </summary>
        /// <param name="messages">Messages.</param>
        /// <param name="id">Identifier.</param>
        public void Send(IEnumerable<IMessage> messages, string id)
        {
            foreach (var message in messages)
            {
                Send(message, id);
            }
        }

        /// <summary>
        /// Sends message to all specified clients.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="ids">Identifiers.</param>
        public void Send(IMessage message, IEnumerable<string> ids)
        {
            // A null id list sends nothing.
            if (ids == null)
            {
                return;
            }
            foreach (var id in ids)
            {
                Send(message, id);
            }
        }

        /// <summary>
        /// Sends the message to all.
        /// </summary>
        /// <param name="message">Message.</param>
        public void SendToAll(IMessage message)
        {
            var data = PackMessageData(message);
            SocketClient.SendData(data);
        }

        /// <summary>
        /// Every send path packs through here, so all outgoing messages share the parser and the
        /// AppendWithLength framing.
        /// </summary>
        private byte[] PackMessageData(IMessage message)
        {
            var data = _messageParser.ParseData(message);
            var builder = new BytesBuilder();
            builder.AppendWithLength(data);
            return builder.ToBytes();
        }

        private void HandleData(object sender, SocketClientDataReceivedEventArgs e)
        {
            var mesageDataList = _messageReader.Read(e.Data);

            // A null result means no message is ready, and nothing is raised.
            if (mesageDataList == null)
            {
                return;
            }
            foreach (var messageData in mesageDataList)
            {
                var message = _messageParser.ParseMessage(messageData.MessageData);
                // Data the parser cannot turn into a message is dropped. The rest of the batch is
                // still raised.
                if (message == null)
                {
                    continue;
                }
                // From is always empty here. The sender passed on is the socket client that raised
                // the data event, not this object.
                Received?.Invoke(sender, new MessageEventArgs(string.Empty, message));
            }
        }
    }
}
