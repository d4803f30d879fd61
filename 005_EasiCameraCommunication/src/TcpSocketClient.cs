/*
 * Wraps a TcpClient with a connect that waits at most 800 ms, synchronous and Begin/End writes,
 * and a receive loop. Start issues one BeginRead, and each completed read raises OnDataReceived
 * with a fresh copy of the bytes, then reads again into the same buffer. Most failures are
 * absorbed: Try methods return false, and other unexpected exceptions go to the virtual
 * HandleError, which is empty here. The receive loop stops on a zero-byte read or a disconnected
 * client. It also stops, closing the client, on a socket, I/O or disposal error.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Sytazo.IO;
using Sytazo.Pipe.Socket;

namespace EasiCamera.Communication
{
    public class TcpSocketClient
    {
        private readonly TcpClient _tcpClient;

        public event EventHandler<SocketClientDataReceivedEventArgs> OnDataReceived;

        public System.Net.Sockets.Socket Client => _tcpClient.Client;

        /// <summary>
        /// Size of the buffer reused for every read; 4096 by default.
        /// </summary>
        public int BufferLength { get; private set; }

        public bool IsReconnect { get; set; }

        public int RecennectInterval { get; set; }

        public string RemoteIp => ((IPEndPoint) _tcpClient.Client.RemoteEndPoint).Address.ToString();

        public int RemotePort => ((IPEndPoint) _tcpClient.Client.RemoteEndPoint).Port;

        public TcpSocketClient() : this(4096)
        {
        }

        public TcpSocketClient(int bufferLength) : this(new TcpClient(), bufferLength)
        {
        }

        /// <summary>
        /// Linger is turned off with a zero timeout on both the TcpClient and its socket.
        /// </summary>
        protected TcpSocketClient(TcpClient tcpClient, int bufferLength)
        {
            _tcpClient = tcpClient;
            var myLingerOption = new LingerOption(false, 0);
            _tcpClient.LingerState = myLingerOption;
            _tcpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, myLingerOption);
            BufferLength = bufferLength;
        }

        public void Connect(IPAddress remoteIp, int remotePort)
        {
            // Wait returns false if the connect has not finished after 800 ms, and a faulted
            // connect makes Wait throw. TryConnect logs both cases and turns them into false.
            if (!_tcpClient.ConnectAsync(remoteIp, remotePort).Wait(800))
            {
                throw new Exception("Failed to connect.");
            }
        }

        public bool TryConnect(IPAddress remoteIp, int remotePort)
        {
            try
            {
                Connect(remoteIp, remotePort);
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Issues only the first read; each completed read issues the next one from
        /// ReceivedCallback.
        /// </summary>
        public virtual void Start()
        {
            DoReceived();
        }

        public virtual void Close()
        {
            // Disposal and socket errors on close are ignored; any other exception goes to
            // HandleError.
            if (_tcpClient == null) return;
            try
            {
                _tcpClient.Close();
            }
            catch (ObjectDisposedException)
            {
                //Already Closed, Ignore
            }
            catch (SocketException)
            {
                //Do nothing
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
        }

        public void SendData(byte[] data)
        {
            // Returns before the write completes. SendDataCallback receives the stream as state
            // and finishes the write with EndWrite.
            var networkStream = _tcpClient.GetStream();
            networkStream.BeginWrite(data, 0, data.Length, SendDataCallback, networkStream);
        }

        public bool TrySendData(byte[] data)
        {
            try
            {
                SendData(data);
                return true;
            }
            catch (InvalidOperationException)
            {
                //Already Connection Error
                return false;
            }
            catch (Exception ex)
            {
                HandleError(ex);
                return false;
            }
        }

        /// <summary>
        /// Blocks until the bytes are written. It turns every exception into false, so the catch
        /// blocks in TrySendDataSync see nothing that this method throws.
        /// </summary>
        public bool SendDataSync(byte[] data)
        {
            try
            {
                var networkStream = _tcpClient.GetStream();
                networkStream.Write(data, 0, data.Length);
                return true;
            }
            catch (InvalidOperationException)
            {
                //Already Connection Error
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool TrySendDataSync(byte[] data)
        {
            try
            {
                return SendDataSync(data);
            }
            catch (InvalidOperationException)
            {
                //Already Connection Error
                return false;
            }
            catch (Exception ex)
            {
                HandleError(ex);
                return false;
            }
        }

        private void SendDataCallback(IAsyncResult result)
        {
            try
            {
                var networkStream = (NetworkStream) result.AsyncState;
                networkStream.EndWrite(result);
            }
            catch (ObjectDisposedException)
            {
                //Already Closed, Ignore
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
        }

        protected virtual void HandleSendData(byte[] data)
        {
        }

        protected virtual void HandleError(Exception ex)
        {
        }

        private void DoReceived()
        {
            try
            {
                var networkStream = _tcpClient.GetStream();
                var buffer = new byte[BufferLength];
                networkStream.BeginRead(buffer, 0, BufferLength, ReceivedCallback, buffer);
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
        }

        private void ReceivedCallback(IAsyncResult result)
        {
            // The buffer comes back as the async state, so every read in the chain reuses the one
            // array from DoReceived.
            var buffer = (byte[]) result.AsyncState;
            NetworkStream networkStream = null;
            try
            {
                // Returning here, or on a zero-byte read, issues no further read and ends the
                // loop.
                if (!_tcpClient.Connected) return;
                networkStream = _tcpClient.GetStream();
                var bytesRead = networkStream.EndRead(result);
                if (bytesRead == 0) return;
                if (OnDataReceived != null)
                {
                    // The bytes are copied out because the next read overwrites the shared buffer.
                    var data = new byte[bytesRead];
                    Buffer.BlockCopy(buffer, 0, data, 0, bytesRead);
                    OnDataReceived(this, new SocketClientDataReceivedEventArgs(data));
                }
            }
            catch (SocketException)
            {
                Close();
                return;
            }
            catch (ObjectDisposedException)
            {
                Close();
                return;
            }
            catch (System.IO.IOException)
            {
                Close();
                return;
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }

            try
            {
                // The stream is null when an unexpected error came before GetStream; then no new
                // read is issued.
                networkStream?.BeginRead(buffer, 0, BufferLength, ReceivedCallback, buffer);
            }
            catch (ObjectDisposedException)
            {
                //Disposed，ignore
                Close();
            }
            catch (System.IO.IOException)
            {
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
        }
    }
}
