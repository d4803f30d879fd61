/*
 * Keeps one TCP link to a wireless camera and turns its traffic into camera-state updates and
 * events. TryStartTcpClientAsync connects, attaches the receive handler, starts the send-queue
 * loop and the heartbeat timers, and raises Connected. The two timers share _isHeartBeatNormal.
 * The 1 s timer sends a heartbeat frame, a heartbeat reply sets the flag, and the 3.5 s detector
 * clears it; if no reply came, the detector closes the link and reconnects, or raises Disconnected
 * after a failed ping. Outgoing commands are framed by GetSeqAndCrcByteList, and frames that
 * cannot be sent wait in _sendBuffer for a retry each second. Close stops all of it, and
 * Close(true) also stops later reconnects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Sytazo.IO;
using Sytazo.Pipe.Socket;
using EasiCamera.Helpers;
using EasiCamera.Util;

namespace EasiCamera.Communication
{
    public class TcpCommunication
    {
        /// <summary>
        /// Both timers are bound to the dispatcher of the thread that builds this object, so their
        /// ticks run on that thread. They start disabled and run only after StartHeartBeatTimer.
        /// </summary>
        public TcpCommunication()
        {
            _heartBeatTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Background, HeartBeatTimer_OnTick,
                Dispatcher.CurrentDispatcher) {IsEnabled = false};
            _heartBeatDetectTimer = new DispatcherTimer(TimeSpan.FromSeconds(3.5), DispatcherPriority.Background,
                DetectHeartBeatTimer_OnTick, Dispatcher.CurrentDispatcher) {IsEnabled = false};
        }

        /// <summary>
        /// Holds fully framed packets. TrySendData enqueues on the caller's thread and the loop in
        /// StartSendBufferTask dequeues on a pool thread, so a concurrent queue is used.
        /// </summary>
        private readonly ConcurrentQueue<byte[]> _sendBuffer = new ConcurrentQueue<byte[]>();

        private DispatcherTimer _heartBeatTimer;
        private DispatcherTimer _heartBeatDetectTimer;
        private TcpSocketClient _client;
        private string _ip;
        private int _port;
        /// <summary>
        /// Set by HandleData when a heartbeat reply arrives and cleared by every detector tick, so
        /// each 3.5 s window needs at least one reply.
        /// </summary>
        private bool _isHeartBeatNormal;
        /// <summary>
        /// True while a connect or reconnect runs. During that time the heartbeat and detector
        /// ticks do not tear the link down, TrySendData queues instead of sending, and
        /// IsClientConnected reports true.
        /// </summary>
        private bool _isConnecting;
        private bool _isRtspPlaying;
        /// <summary>
        /// Stop flag shared by the first-connect retry loop and the send-buffer loop; Close clears
        /// it and StartSendBufferTask sets it again.
        /// </summary>
        private bool _continue;

        /// <summary>
        /// Holds the argument of the last Close call. When it is true, Reconnect returns at once,
        /// or closes the link again after its loop ends.
        /// </summary>
        private bool _ensureClose;
        /// <summary>
        /// Next sequence number; GetSeq wraps it from 0xFF back to 0.
        /// </summary>
        private int _seq = 0;

        /// <summary>
        /// True only when the address equals this fixed value. In that case, and during RTSP
        /// playback, the reconnect paths skip the ping check.
        /// </summary>
        private bool ConnectedByUsb => _ip == "192.168.199.1";

        /// <summary>
        /// Closes any existing client first. Retries every 200 ms, and the awaited loop ends once
        /// a connection succeeds or Close is called.
        /// </summary>
        public async Task<bool> TryStartTcpClientAsync(string ip, int port)
        {
            // Close unhooks the old client's handler and stops the timers and the send loop before
            // the fields are overwritten.
            if (_client != null)
            {
                Close();
            }

            _ip = ip;
            _port = port;
            _client = new TcpSocketClient();

            var tryConnect = false;
            _isConnecting = true;
            // Close called during the retry loop clears this flag. The loop checks it only between
            // attempts, and each attempt can block for up to 800 ms in TcpSocketClient.Connect.
            _continue = true;

            // The synchronous connect waits run on the thread pool, so the calling thread is not
            // blocked.
            await Task.Run(async () =>
            {
                tryConnect = _client.TryConnect(IPAddress.Parse(ip), port);
                while (!tryConnect && _continue)
                {
                    // Every retry uses a new client after closing the failed one, and waits 200 ms
                    // between attempts.
                    _client?.Close();
                    await Task.Delay(200);
                    _client = new TcpSocketClient();
                    tryConnect = _client.TryConnect(IPAddress.Parse(ip), port);
                }
            });

            if (tryConnect)
            {
                LogInfo("Successful to connect server.");
                // Removing the handler before adding it leaves exactly one subscription, even if
                // one was already attached.
                _client.OnDataReceived -= ClientOnOnDataReceived;
                _client.OnDataReceived += ClientOnOnDataReceived;
                // Start issues the first read. The handler is attached before it, so the first
                // received data already reaches HandleData.
                _client.Start();
                StartSendBufferTask();
                StartHeartBeatTimer();
                OnConnected();

                _isConnecting = false;

                return true;
            }

            _isConnecting = false;
            return false;
        }
        
        private void StartSendBufferTask()
        {
            // Each pass drains the queue and retries every packet whose synchronous send returned
            // false. Those packets go back to the end of the queue, and the loop then waits 1 s.
            // Example: with A and B queued and the send of B failing, A is sent, and B is sent
            // again on the next pass a second later.
            Task.Run(async () =>
            {
                _continue = true;
                while (_continue)
                {
                    List<byte[]> failSendBuffer = new List<byte[]>();
                    while (_sendBuffer.TryDequeue(out var buffer) && _client != null)
                    {
                        try
                        {
                            if (!_client.TrySendDataSync(buffer))
                            {
                                failSendBuffer.Add(buffer);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    foreach (byte[] buffer in failSendBuffer)
                    {
                        _sendBuffer.Enqueue(buffer);
                    }

                    await Task.Delay(1000);
                }
            });
        }

        /// <summary>
        /// Stops the timers and the send loop, then unhooks, closes and clears the client. Passing
        /// true makes a running or later Reconnect give up.
        /// </summary>
        public void Close(bool ensureClose = false)
        {
            _ensureClose = ensureClose;
            _continue = false;
            StopHeartBeatTimer();
            if (_client != null)
            {
                _client.OnDataReceived -= ClientOnOnDataReceived;
                _client.Close();
                _client = null;
            }
        }

        public void StopHeartBeatTimer()
        {
            _heartBeatTimer.Stop();
            _heartBeatDetectTimer.Stop();
        }

        /// <summary>
        /// The flag is cleared between starting the two timers, so the first detector tick, 3.5 s
        /// later, needs a reply received after this call.
        /// </summary>
        public void StartHeartBeatTimer()
        {
            _heartBeatTimer.Start();
            _isHeartBeatNormal = false;
            _heartBeatDetectTimer.Start();
        }

        /// <summary>
        /// Restarting the timers opens a fresh 3.5 s window. This is skipped during a connect,
        /// because a successful connect starts the timers itself.
        /// </summary>
        public void SetRtspStateAndRestartTimer(bool isRtspPlaying)
        {
            if (!_isConnecting)
            {
                StopHeartBeatTimer();
                StartHeartBeatTimer();
            }

            _isRtspPlaying = isRtspPlaying;
            Log.Info($"无线展台 {_ip} 当前拉流状态为：{isRtspPlaying}");
        }
        
        /// <summary>
        /// A reply since the last tick, or a connect in progress, just clears the flag for the next
        /// window. Otherwise the link is closed. When RTSP is not playing and the address is not
        /// the fixed one, a failed ping (up to four tries) raises Disconnected; in every other case
        /// Reconnect is started without being awaited.
        /// </summary>
        private async void DetectHeartBeatTimer_OnTick(object sender, EventArgs e)
        {
            if (_isHeartBeatNormal || _isConnecting)
            {
                _isHeartBeatNormal = false;
                return;
            }

            // Close stops both timers, so no further tick runs until a successful reconnect
            // restarts them.
            Close();
            if (!_isRtspPlaying && !ConnectedByUsb)
            {
                var pingResult = await TryPingNetwork();
                if (!pingResult)
                {
                    OnDisConnected();
                    return;
                }
            }

            LogInfo("Reconnect");
            Reconnect();
        }

        /// <summary>
        /// Each tick uses up one sequence number. A failed send, outside a connect, closes the
        /// link. It then reconnects at once for the fixed address or during RTSP playback, and
        /// otherwise only after a successful ping.
        /// </summary>
        private async void HeartBeatTimer_OnTick(object sender, EventArgs e)
        {
            var data = GetSeqAndCrcByteList(WirelessTcpCmds.HeartBeatCmd).ToArray();
            // The field is read into a local, because Close can set it to null between the check
            // and the send.
            var client = _client;
            if (client == null) return;
            if (!client.TrySendDataSync(data) && !_isConnecting)
            {
                LogInfo("Send Heart Beat Error!");
                Close();
                if (ConnectedByUsb || _isRtspPlaying)
                {
                    Reconnect();

                    return;
                }

                var pingResult = await TryPingNetwork();
                if (!pingResult)
                {
                    OnDisConnected();
                    return;
                }

                Reconnect();
            }
        }

        /// <summary>
        /// Pings _ip with a 500 ms timeout up to four times and stops at the first success; the
        /// result is whether the last reply succeeded. Example: fail, fail, success gives three
        /// pings and true. Any exception gives false.
        /// </summary>
        private async Task<bool> TryPingNetwork()
        {
            var ping = new Ping();
            var pingTimes = 0;
            Log.Info("尝试ping ip为" + _ip + "的设备");

            try
            {
                PingReply reply;
                do
                {
                    reply = await ping.SendPingAsync(_ip, 500);
                    pingTimes++;
                } while (reply?.Status != IPStatus.Success && pingTimes < 4);

                return reply?.Status == IPStatus.Success;
            }
            catch (Exception e)
            {
                Log.Error("Ping Error", e);
                return false;
            }
        }

        /// <summary>
        /// Loops until a connect succeeds. When RTSP is not playing and the address is not the
        /// fixed one, each pass pings first, and a failed ping clears _isConnecting, raises
        /// Disconnected and ends the loop. Each attempt closes the current client, waits 200 ms and
        /// tries a new one. Unlike the first connect, _continue does not stop this loop.
        /// </summary>
        private async Task Reconnect()
        {
            if (_ensureClose) return;

            var tryConnect = false;

            _isConnecting = true;

            await Task.Run(async () =>
            {
                while (!tryConnect)
                {
                    if (!_isRtspPlaying && !ConnectedByUsb)
                    {
                        var pingResult = await TryPingNetwork();
                        if (!pingResult)
                        {
                            _isConnecting = false;
                            OnDisConnected();
                            break;
                        }
                    }

                    _client?.Close();
                    await Task.Delay(200);
                    _client = new TcpSocketClient();
                    tryConnect = _client.TryConnect(IPAddress.Parse(_ip), _port);
                    LogInfo($"Reconnect {tryConnect}");
                }
            });

            // A Close(true) made while the loop runs takes effect only here, where the newly
            // connected client is closed again.
            if (_ensureClose)
            {
                Close(_ensureClose);
                return;
            }

            // On success the wiring repeats the first connect, except that the timers are stopped
            // and restarted explicitly.
            if (tryConnect)
            {
                _client.OnDataReceived -= ClientOnOnDataReceived;
                _client.OnDataReceived += ClientOnOnDataReceived;
                _client.Start();
                StopHeartBeatTimer();
                StartHeartBeatTimer();
                StartSendBufferTask();
                OnConnected();

                _isConnecting = false;
            }
        }

        private void ClientOnOnDataReceived(object sender, SocketClientDataReceivedEventArgs e)
        {
            // Each received chunk is handled as one frame, and only when it contains a 0xFE byte
            // somewhere.
            if (e.Data.Length == 0) return;
            if (e.Data.Contains((byte) 0xFE))
            {
                HandleData(e.Data.ToList());
            }
        }

        public bool IsClientConnected()
        {
            // Reports true during a connect attempt or RTSP playback, even when the socket is not
            // connected.
            return _isConnecting || _client?.Client?.Connected == true || _isRtspPlaying;
        }

        /// <summary>
        /// Byte 7 is the message type. It is parsed through its decimal text, which succeeds for
        /// numbers with no named MessageType; no case matches those. current is the listed camera
        /// with this connection's IP, or null.
        /// </summary>
        private void HandleData(List<byte> data)
        {
            // Frames of seven bytes or fewer have no type byte.
            if (data.Count <= 7) return;
            if (Enum.TryParse(data[7].ToString(), out MessageType type))
            {
                var current =
                    EC.CameraApi.DeviceViewModel.WirelessCameras.FirstOrDefault(c => c.Ip == _ip);
                switch (type)
                {
                    case MessageType.HeartBeat:
                    {
                        _isHeartBeatNormal = true;
                        break;
                    }
                    case MessageType.Resolusion:
                    {
                        LogInfo("收到分辨率设置信息");
                        break;
                    }
                    case MessageType.FocusPoint:
                    {
                        LogInfo("收到对焦点设置信息");
                        break;
                    }
                    case MessageType.Focus:
                    {
                        LogInfo("收到对焦设置信息 " + GetOutputData(data));
                        break;
                    }
                    case MessageType.Rotate:
                    {
                        OnRotate();
                        LogInfo("收到旋转设置指令");
                        break;
                    }
                    case MessageType.BitRate:
                    {
                        LogInfo("收到码率设置信息");
                        break;
                    }
                    case MessageType.BatteryState:
                    {
                        LogInfo("收到电池状态信息");
                        break;
                    }
                    case MessageType.WifiState:
                    {
                        LogInfo("收到wifi状态信息");
                        break;
                    }
                    case MessageType.ScreenProjection:
                    {
                        // While projection is disabled, the request is logged and dropped.
                        if (!EC.WirelessCameraService.CanProject)
                        {
                            Sytazo.IO.Log.Info("当前处于禁止投屏状态！");
                            return;
                        }

                        if (data.Count <= 8)
                        {
                            return;
                        }

                        // A zero in byte 8 means stop; any other value means start.
                        if (data[8].ToString() == "0")
                        {
                            LogInfo("收到停止投屏请求");
                            OnStopProjection();
                        }
                        else
                        {
                            LogInfo("收到开始投屏请求");
                            OnStartProjection();
                        }

                        break;
                    }
                    case MessageType.Zoom:
                    {
                        LogInfo("收到画面缩放指令");
                        break;
                    }
                    case MessageType.DvState:
                    {
                        LogInfo("收到Dv状态信息 " + GetOutputData(data));
                        // Byte 15 is the highest index read below, so shorter frames and unknown
                        // cameras are ignored.
                        if (current is null || data.Count <= 15)
                        {
                            return;
                        }

                        var resolutionCode = Convert.ToInt16(data[8]);
                        // Code 1 selects 4K resolution; any other code selects 1K.
                        current.CurrentResolution = resolutionCode == 1 ? ReservedValues.FourKResolution : ReservedValues.OneKResolution;
                        current.AutoFocus = Convert.ToInt16(data[9]) == 1;
                        var fps = Convert.ToInt16(data[11]);
                        // FluentFirst is true for fps code 4 at 4K and for fps code 2 otherwise.
                        // Example: code 1 with fps 4 gives true.
                        current.FluentFirst = resolutionCode == 1 ? fps == 4 : fps == 2;
                        current.WifiSignal = Convert.ToInt16(data[13]);
                        // The battery byte is scaled by 20; for example 3 becomes 60.
                        current.BatteryInfo = Convert.ToInt16(data[14]) * 20;
                        // The mode is stored, and ModeChanged raised, only when byte 15 parses as
                        // a CameraMode.
                        if (Enum.TryParse(Convert.ToInt16(data[15]).ToString(), out CameraMode mode))
                        {
                            current.Mode = mode;
                            OnModeChanged(mode);
                        }

                        break;
                    }
                    case MessageType.ModeSwitch:
                    {
                        LogInfo("收到模式切换消息");
                        // The new mode is stored. Projection is then stopped, unless the mode is
                        // WirelessTeacherMode or the main window is minimized.
                        if (current is null || data.Count <= 8 || Enum.TryParse(Convert.ToInt16(data[8]).ToString(), out CameraMode mode) == false)
                        {
                            return;
                        }
                        LogInfo("新模式为：" + mode);
                        current.Mode = mode;
                        if (current.Mode == CameraMode.WirelessTeacherMode)
                        {
                            return;
                        }

                        if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                        {
                            return;
                        }

                        OnStopProjection();
                        break;
                    }
                    case MessageType.Photo:
                        EC.ImageApi.CaptureImage();
                        break;
                }
            }
        }

        /// <summary>
        /// Every event passes this connection's _ip as its argument.
        /// </summary>
        public event EventHandler<string> StartProjection;

        public event EventHandler<string> StopProjection;

        public event EventHandler<string> Disconnected;

        public event EventHandler<string> Connected;

        public event EventHandler<string> Rotate;

        public event EventHandler<(string cameraIp, CameraMode mode)> ModeChanged;

        private void OnStartProjection()
        {
            StartProjection?.Invoke(this, _ip);
        }

        private void OnStopProjection()
        {
            StopProjection?.Invoke(this, _ip);
        }

        private void OnRotate()
        {
            Rotate?.Invoke(this, _ip);
        }

        private void OnDisConnected()
        {
            Disconnected?.Invoke(this, _ip);
        }

        private void OnConnected()
        {
            Connected?.Invoke(this, _ip);
        }

        private void OnModeChanged(CameraMode mode)
        {
            ModeChanged?.Invoke(this, (_ip, mode));
        }

        private void LogInfo(string s)
        {
            Log.Info(s + " " + _ip);
        }

        private static string GetOutputData(IEnumerable<byte> bytes)
        {
            // Writes each byte as unpadded uppercase hex followed by '、'; for example bytes 0xFE,
            // 0x05 give "FE、5、".
            return bytes.Aggregate(string.Empty, (current, b) => current + b.ToString("X") + "、");
        }

        /// <summary>
        /// The value is appended to the command and framed once. When there is no client, a connect
        /// is running, or the send fails, the frame is queued for the send loop and false is
        /// returned.
        /// </summary>
        public bool TrySendData(byte[] cmd, byte[] value = null)
        {
            if (value != null)
            {
                cmd = cmd.Concat(value).ToArray();
            }

            var data = GetSeqAndCrcByteList(cmd);

            if (_client == null || _isConnecting)
            {
                _sendBuffer.Enqueue(data.ToArray());
                return false;
            }

            LogInfo($"Send data, length: {data.Count}");
            LogInfo(GetOutputData(data));
            if (_client.TrySendDataSync(data.ToArray()))
            {
                return true;
            }

            _sendBuffer.Enqueue(data.ToArray());
            return false;
        }

        /// <summary>
        /// Inserts the sequence byte at index 4 of the command, so the command needs at least four
        /// bytes. The bytes from Crc16.ComputeChecksum over the command and sequence are appended,
        /// and RequestHead is then put in front, so the head is not covered by the checksum.
        /// </summary>
        private List<byte> GetSeqAndCrcByteList(byte[] cmd)
        {
            var resultByteList = cmd.ToList();
            // GetSeq returns hex text that is parsed back as hex, so the byte equals the counter;
            // for example "1A" becomes 26.
            resultByteList.Insert(4, byte.Parse(GetSeq(), System.Globalization.NumberStyles.HexNumber));
            var crcByteList = Crc16.ComputeChecksum(resultByteList.ToArray());
            resultByteList.AddRange(crcByteList);
            resultByteList.InsertRange(0, WirelessTcpCmds.RequestHead);
            return resultByteList;
        }

        /// <summary>
        /// Returns the counter's current value, then advances it. After 0xFF is returned the
        /// counter resets, so sequences run 0 to 255 and repeat.
        /// </summary>
        private string GetSeq()
        {
            var seq = _seq++;
            if (_seq > 0xFF)
            {
                _seq = 0x00;
            }

            return $"{seq:X}";
        }
    }
}
