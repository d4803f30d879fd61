/*
 * Keeps a TCP link to a device at a given IP and port alive with a framed heartbeat, and raises
 * events when the device reports a projection key press or when the link can't be recovered.
 * TryStartTcpClientAsync connects and starts two timers: one sends a heartbeat each second, and
 * the other checks every 3.5 seconds whether a heartbeat reply arrived since its last tick.
 * Received data flows through ClientOnOnDataReceived into HandleData, which sets the shared
 * _isHeartBeatNormal flag that the check timer reads and clears. When a send fails or no reply
 * arrives, the link is closed and the device is pinged; if the ping succeeds Reconnect runs,
 * otherwise Disconnected is raised with the IP. _isConnecting suppresses both recovery paths while
 * a connection attempt is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using Sytazo.IO;
using Sytazo.Pipe.Socket;
using EasiCamera.Communication;

namespace EasiCameraGuardian_WinForm.Communication
{
    public class GuardianTcpCommunication
    {
        private TcpSocketClient _client;
        private string _ip;
        private int _port;
        /// <summary>
        /// Set by HandleData on a heartbeat reply and cleared on each check-timer tick, so it shows
        /// whether a reply came in the last interval.
        /// </summary>
        private bool _isHeartBeatNormal;
        /// <summary>
        /// While true, timer ticks skip recovery so they don't close a client that a connect
        /// attempt is building.
        /// </summary>
        private bool _isConnecting;
        /// <summary>
        /// Cleared by Close to end the retry loop in TryStartTcpClientAsync.
        /// </summary>
        private bool _continue;
        /// <summary>
        /// Next sequence number for outgoing frames, cycling from 0 to 255 through GetSeq.
        /// </summary>
        private int _seq;
        private const string ScreenProjectionMessage = "7";
        private const string HeartBeatMessage = "0";
        private const int DefaultPort = 8008;

        /// <summary>
        /// These are System.Timers timers, so their Elapsed handlers run on pool threads rather
        /// than the UI thread.
        /// </summary>
        private readonly Timer _heartBeatTimer = new Timer();
        private readonly Timer _heartBeatDetectTimer = new Timer();
        private static readonly byte[] HeartBeatCmd = new byte[5];
        private static readonly byte[] RequestHead = { 0xFE, 0x00 };

        public event EventHandler<string> Disconnected;
        public event EventHandler ProjectionKeyPressed;

        public GuardianTcpCommunication()
        {
            _heartBeatTimer.Interval = 1000;
            _heartBeatTimer.Elapsed += HeartBeatTimer_OnTick;
            _heartBeatDetectTimer.Interval = 3500;
            _heartBeatDetectTimer.Elapsed += DetectHeartBeatTimer_OnTick;
        }

        private async void DetectHeartBeatTimer_OnTick(object sender, EventArgs e)
        {
            // A reply since the last tick, or an ongoing connect, counts as healthy; the flag is
            // cleared so the next tick needs a fresh reply.
            if (_isHeartBeatNormal || _isConnecting)
            {
                _isHeartBeatNormal = false;
                return;
            }

            // No reply within one 3.5 s interval: drop the client, then reconnect only if the
            // device still answers pings.
            Close();
            if (!await TryPingNetwork())
            {
                OnDisConnected();
                return;
            }
            Reconnect();
        }

        private async void HeartBeatTimer_OnTick(object sender, EventArgs e)
        {
            var data = GetSeqAndCrcByteList(HeartBeatCmd).ToArray();
            // Read into a local so that a concurrent Close setting _client to null can't change it
            // between the null check and the send.
            var client = _client;
            if (client == null) return;
            // A failed send is ignored while a connect is in progress, since that path replaces
            // the client anyway.
            if (!client.TrySendDataSync(data) && !_isConnecting)
            {
                Log.Info("Send Heart Beat Error!");
                Close();

                if (!await TryPingNetwork())
                {
                    OnDisConnected();
                    return;
                }
                Reconnect();
            }
        }

        private List<byte> GetSeqAndCrcByteList(byte[] cmd)
        {
            // The sequence byte goes in at index 4 of the 5-byte command, the CRC is computed over
            // that 6-byte list and appended, and RequestHead is put in front last, so the head is
            // not covered by the CRC.
            var cmdList = cmd.ToList();
            cmdList.Insert(4, byte.Parse(GetSeq(), System.Globalization.NumberStyles.HexNumber));
            var sendCrc = Crc16.ComputeChecksum(cmdList.ToArray());
            cmdList.AddRange(sendCrc);
            cmdList.InsertRange(0, RequestHead);
            return cmdList;
        }

        private string GetSeq()
        {
            // Returns the current value and advances; after 0xFF the counter wraps to 0. The value
            // is formatted as hex text and parsed back as hex by the caller, e.g. 10 gives "A",
            // which parses back to 0x0A.
            var getSeq = _seq++;
            if (_seq > 0xFF)
            {
                _seq = 0x00;
            }
            return $"{getSeq:X}";
        }

        private async Task<bool> TryPingNetwork()
        {
            try
            {
                var ping = new Ping();
                Log.Info($"尝试ping ip为{_ip}的设备");
                // One ping plus up to four retries, each with a 500 ms timeout, so at most five
                // attempts; only a Success status counts, and any exception is logged and treated
                // as unreachable.
                PingReply pingReply = await ping.SendPingAsync(_ip, 500);
                int tryCount = 0;
                while ((pingReply == null || pingReply.Status != IPStatus.Success) && tryCount < 4)
                {
                    pingReply = await ping.SendPingAsync(_ip, 500);
                    tryCount++;
                }
                return pingReply?.Status == IPStatus.Success;
            }
            catch (Exception exception)
            {
                Log.Error("Ping Error", exception);
                return false;
            }
        }

        private async Task Reconnect()
        {
            var tryConnect = false;
            _isConnecting = true;
            await Task.Run(async () =>
            {
                // Keeps retrying while the ping succeeds; a failed ping clears _isConnecting,
                // raises Disconnected and stops the loop.
                while (!tryConnect)
                {
                    var isPingOk = await TryPingNetwork();
                    if (!isPingOk)
                    {
                        _isConnecting = false;
                        OnDisConnected();
                        break;
                    }
                    _client?.Close();
                    await Task.Delay(200);
                    _client = new TcpSocketClient();
                    tryConnect = _client.TryConnect(IPAddress.Parse(_ip), _port);
                }
            });

            if (tryConnect)
            {
                // Removing before adding keeps the handler attached exactly once, even if it was
                // already subscribed.
                _client.OnDataReceived -= ClientOnOnDataReceived;
                _client.OnDataReceived += ClientOnOnDataReceived;
                _client.Start();
                // Stopping and then starting restarts both timers and resets the heartbeat flag,
                // so the new link gets a full interval before it is checked.
                StopHeartBeatTimer();
                StartHeartBeatTimer();
                _isConnecting = false;
            }
        }

        private void OnDisConnected()
        {
            Disconnected?.Invoke(this, _ip);
        }

        public void StopHeartBeatTimer()
        {
            _heartBeatTimer.Stop();
            _heartBeatDetectTimer.Stop();
        }

        public void StartHeartBeatTimer()
        {
            _heartBeatTimer.Start();
            _isHeartBeatNormal = false;
            _heartBeatDetectTimer.Start();
        }

        public async Task<bool> TryStartTcpClientAsync(string ip, int port = DefaultPort)
        {
            // Closing an existing client first stops the timers and detaches its data handler.
            if (_client != null)
            {
                Close();
            }
            _ip = ip;
            _port = port;
            _client = new TcpSocketClient();
            var tryConnect = false;
            // Marks a connect in progress so timer ticks leave the client alone; it is cleared on
            // both outcomes.
            _isConnecting = true;
            _continue = true;
            await Task.Run(async () =>
            {
                tryConnect = _client.TryConnect(IPAddress.Parse(ip), port);
                // Unlike Reconnect, this loop never checks the network, so it retries every 200 ms
                // until the connection succeeds or Close is called.
                while (!tryConnect && _continue)
                {
                    _client?.Close();
                    await Task.Delay(200);
                    _client = new TcpSocketClient();
                    tryConnect = _client.TryConnect(IPAddress.Parse(ip), port);
                }
            });

            if (tryConnect)
            {
                Log.Info("Successful to connect server.");
                _client.OnDataReceived -= ClientOnOnDataReceived;
                _client.OnDataReceived += ClientOnOnDataReceived;
                _client.Start();
                StartHeartBeatTimer();
                _isConnecting = false;
                return true;
            }
            // Reached only when Close stopped the loop before any connection succeeded.
            _isConnecting = false;
            return false;
        }

        public void Close()
        {
            // Clearing _continue stops the retry loop in TryStartTcpClientAsync at its next check.
            _continue = false;
            StopHeartBeatTimer();
            if (_client == null) return;
            _client.OnDataReceived -= ClientOnOnDataReceived;
            _client.Close();
            _client = null;
        }

        private void ClientOnOnDataReceived(object sender, SocketClientDataReceivedEventArgs e)
        {
            if (e.Data.Length == 0) return;
            // Only payloads that contain a 0xFE byte anywhere are passed on; all others are
            // dropped.
            if (e.Data.Contains((byte)0xFE))
            {
                HandleData(e.Data.ToList());
            }
        }

        private void HandleData(List<byte> data)
        {
            // The message type is read from index 7, so at least eight bytes are needed. Its byte
            // value is compared as decimal text: a value of 7 means the projection key, 0 means a
            // heartbeat reply, and any other value is ignored.
            if (data.Count <= 7) return;
            if (data[7].ToString() == ScreenProjectionMessage)
            {
                ProjectionKeyPressed?.Invoke(this, EventArgs.Empty);
                return;
            }

            if (data[7].ToString() == HeartBeatMessage)
            {
                _isHeartBeatNormal = true;
            }
        }
    }
}
