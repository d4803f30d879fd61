// Stand-in for the maker's Sytazo.Pipe.Socket TCP listener: listens on 127.0.0.1 and raises
// each accepted connection as a session that has not started reading yet.
using System;
using System.Net;
using System.Net.Sockets;
using Sytazo.IO;

namespace Sytazo.Pipe.Socket
{
    public interface ISocketListener
    {
        event EventHandler<SocketChannelSessionAcceptedEventArgs> OnSessionAccepted;

        int Port { get; }

        void Start();

        void Close();
    }

    public class SocketChannelSessionAcceptedEventArgs : EventArgs
    {
        public SocketChannelSessionAcceptedEventArgs(ISocketClient session)
        {
            Session = session;
        }

        public ISocketClient Session { get; }
    }

    public class AsyncSocketListener : ISocketListener
    {
        private const int SessionBufferSize = 32 * 1024;
        private readonly int _backlog;
        private System.Net.Sockets.Socket _socket;

        public event EventHandler<SocketChannelSessionAcceptedEventArgs> OnSessionAccepted;

        public AsyncSocketListener(int port, int backlog)
        {
            Port = port;
            _backlog = backlog;
        }

        /// <summary>
        /// The configured port until Start; then the bound one (the system's choice for 0).
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// A port already taken throws the SocketException out of here.
        /// </summary>
        public void Start()
        {
            var socket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Bind(new IPEndPoint(IPAddress.Loopback, Port));
                socket.Listen(_backlog);
            }
            catch (SocketException)
            {
                socket.Close();
                throw;
            }
            Port = ((IPEndPoint)socket.LocalEndPoint).Port;
            _socket = socket;
            Accept();
        }

        public void Close()
        {
            _socket?.Close();
        }

        private void Accept()
        {
            try
            {
                _socket.BeginAccept(HandleAccepted, null);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void HandleAccepted(IAsyncResult result)
        {
            System.Net.Sockets.Socket client;
            try
            {
                client = _socket.EndAccept(result);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (SocketException)
            {
                Accept();
                return;
            }
            Accept();
            try
            {
                OnSessionAccepted?.Invoke(this, new SocketChannelSessionAcceptedEventArgs(new AsyncSocketClient(client, SessionBufferSize)));
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
    }
}
