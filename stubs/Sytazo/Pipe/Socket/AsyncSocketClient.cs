// Stand-in for the maker's Sytazo.Pipe.Socket TCP client: connects, raises each received chunk
// as it comes, and sends whole buffers under one lock so frames never interleave.
using System;
using System.Net;
using System.Net.Sockets;
using Sytazo.IO;

namespace Sytazo.Pipe.Socket
{
    public interface ISocketClient
    {
        event EventHandler<SocketClientDataReceivedEventArgs> OnDataReceived;

        string RemoteIp { get; }

        int RemotePort { get; }

        bool TryConnect(IPAddress ip, int port);

        void Start();

        void Close();

        void SendData(byte[] data);

        bool TrySendData(byte[] data);

        bool SendDataSync(byte[] data);
    }

    public class SocketClientDataReceivedEventArgs : EventArgs
    {
        public SocketClientDataReceivedEventArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }

    public class AsyncSocketClient : ISocketClient
    {
        private readonly int _bufferSize;
        private readonly object _sendLock = new object();
        private System.Net.Sockets.Socket _socket;
        private IPEndPoint _remote;

        public event EventHandler<SocketClientDataReceivedEventArgs> OnDataReceived;

        public AsyncSocketClient(int bufferSize)
        {
            _bufferSize = bufferSize;
        }

        /// <summary>
        /// Wraps a socket a listener has accepted.
        /// </summary>
        public AsyncSocketClient(System.Net.Sockets.Socket socket, int bufferSize)
            : this(bufferSize)
        {
            _socket = socket;
            _remote = (IPEndPoint)socket.RemoteEndPoint;
        }

        public string RemoteIp => _remote?.Address.ToString() ?? string.Empty;

        public int RemotePort => _remote?.Port ?? -1;

        public bool TryConnect(IPAddress ip, int port)
        {
            var socket = new System.Net.Sockets.Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Connect(ip, port);
            }
            catch (SocketException ex)
            {
                Log.Warn($"Connect to {ip}:{port} failed.", ex);
                socket.Close();
                return false;
            }
            _socket = socket;
            _remote = (IPEndPoint)socket.RemoteEndPoint;
            return true;
        }

        /// <summary>
        /// Starts reading; reading ends, and the socket closes, when the peer closes or fails.
        /// </summary>
        public void Start()
        {
            Receive(new byte[_bufferSize]);
        }

        public void Close()
        {
            _socket?.Close();
        }

        /// <summary>
        /// Throws when the socket is gone.
        /// </summary>
        public void SendData(byte[] data)
        {
            lock (_sendLock)
            {
                _socket.Send(data);
            }
        }

        public bool TrySendData(byte[] data)
        {
            try
            {
                SendData(data);
                return true;
            }
            catch (Exception ex)
            {
                Log.Warn("Send data failed.", ex);
                return false;
            }
        }

        /// <summary>
        /// Returns false, never throws, when the socket is gone.
        /// </summary>
        public bool SendDataSync(byte[] data)
        {
            try
            {
                SendData(data);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Receive(byte[] buffer)
        {
            try
            {
                _socket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, HandleReceived, buffer);
            }
            catch (SocketException)
            {
                Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void HandleReceived(IAsyncResult result)
        {
            var buffer = (byte[])result.AsyncState;
            int count;
            try
            {
                count = _socket.EndReceive(result);
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
            {
                count = 0;
            }
            if (count == 0)
            {
                Close();
                return;
            }

            var data = new byte[count];
            Buffer.BlockCopy(buffer, 0, data, 0, count);
            try
            {
                OnDataReceived?.Invoke(this, new SocketClientDataReceivedEventArgs(data));
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            Receive(buffer);
        }
    }
}
