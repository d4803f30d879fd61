/*
 * Discovers cameras over UDP on port 7877. A background receiver listens on that port on all
 * addresses, and a fixed probe is sent five times at start, once every 5 s, and five times after
 * the FindSC08 event. The receiver skips datagrams from addresses in _hostIps, datagrams equal to
 * the probe text, and datagrams from IPs already in the wireless camera list. Every other datagram
 * goes, as text, to the callback given to the constructor. The FindSC08 handler pauses the timer
 * and sets _stopFindDevice to hold off interface probes until it finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Sytazo.IO;
using EasiCamera.Util;

namespace EasiCamera.Communication
{
    public class UdpCommunication : IDisposable
    {
        private UdpClient _udpRecvClient;
        private const int DefaultPort = 7877;
        private const string DiscoveryAddressVariable = "EASICAMERA_DISCOVERY_ADDRESS";
        /// <summary>
        /// The probe goes to the broadcast address, or to the address that the environment variable
        /// EASICAMERA_DISCOVERY_ADDRESS names.
        /// </summary>
        private static IPEndPoint BroadcastEndPoint => new IPEndPoint(
            IPAddress.Parse(Environment.GetEnvironmentVariable(DiscoveryAddressVariable) ?? "255.255.255.255"), DefaultPort);
        private List<IPAddress> _hostIps;
        private const string FindDeviceMessage = "v=1\\r\\nc=1\\r\\n";
        /// <summary>
        /// The probe is encoded with Encoding.Default, the same encoding ReceiveThread decodes
        /// with, so a received copy of the probe compares equal to FindDeviceMessage.
        /// </summary>
        static byte[] _buffer = Encoding.Default.GetBytes(FindDeviceMessage);
        private Thread _receiveThread;
        private bool _isInitialized;

        private bool _stopFindDevice;

        private DispatcherTimer _timer;

        private readonly Action<string> _findCameraAction;

        private bool _continue = true;

        public UdpCommunication(Action<string> findCameraAction)
        {
            _findCameraAction = findCameraAction;
            InitializeUdp();
            // The timer binds to the dispatcher of the constructing thread, and each tick hands
            // the one-shot probe to the thread pool.
            _timer = new DispatcherTimer() {Interval = TimeSpan.FromSeconds(5)};
            _timer.Tick += TimerOnTick;
            _timer.Start();
            Task.Run(() => { FindDevice(5); });
            DeviceUtil.FindSC08 += DeviceUtil_FindSC08;
        }

        private void TimerOnTick(object sender, EventArgs e)
        {
            Task.Run(() => { FindDevice(1); });
        }

        /// <summary>
        /// Pauses periodic probes, waits 6 s, then sends five probes from a fixed local address and
        /// resumes. The timer restarts even if that send failed.
        /// </summary>
        private async void DeviceUtil_FindSC08(object sender, EventArgs e)
        {
            _timer.Stop();
            _stopFindDevice = true;
            await Task.Delay(6000);
            await SendUdpBroadcast(IPAddress.Parse("192.168.199.188"), 5);
            _timer.Start();
            _stopFindDevice = false;
        }

        private void InitializeUdp()
        {
            try
            {
                Log.Info("Udp Initializing...");
                // ReceiveThread is async, so this thread runs only until the first await; the loop
                // then continues on thread-pool continuations.
                _receiveThread = new Thread(ReceiveThread)
                {
                    IsBackground = true,
                    Name = "UdpReceiver"
                };
                _receiveThread.Start();
                Log.Info("Udp Initialize Successfully.");
                _isInitialized = true;
            }
            catch (Exception e)
            {
                Log.Error("Udp Initialize Failed!", e);
                _isInitialized = false;
            }
        }

        /// <summary>
        /// Without the variable, each wireless interface that is not down or absent sends from its
        /// first IPv4 address, and _stopFindDevice ends the scan. The sends are not awaited, so
        /// several interfaces can be probing at once.
        /// </summary>
        public void FindDevice(int times = 5)
        {
            if (!_isInitialized) return;
            // A named address is sent to from this machine, whatever its interfaces.
            if (Environment.GetEnvironmentVariable(DiscoveryAddressVariable) != null)
            {
                // The variable is checked here by presence only: the probe is sent from any local
                // address, and BroadcastEndPoint supplies the target.
                if (!_stopFindDevice) SendUdpBroadcast(IPAddress.Any, times);
                return;
            }
            var interfaces = NetworkInterface.GetAllNetworkInterfaces().Where(x =>
                x.NetworkInterfaceType == NetworkInterfaceType.Wireless80211).ToList();
            foreach (var networkInterface in interfaces)
            {
                if (networkInterface.OperationalStatus == OperationalStatus.Down ||
                    networkInterface.OperationalStatus == OperationalStatus.NotPresent) continue;
                var addr = networkInterface.GetIPProperties().UnicastAddresses
                    .FirstOrDefault(x => x.Address.AddressFamily == AddressFamily.InterNetwork)?.Address;
                if (addr == null) continue;
                if (_stopFindDevice)
                {
                    break;
                }

                if (addr.AddressFamily == AddressFamily.InterNetwork)
                {
                    SendUdpBroadcast(addr, times);
                }
            }
        }

        /// <summary>
        /// Binds a new client to the source address on port 7877; address reuse lets it share the
        /// port with the receive socket. It sends the probe, then sends it times−1 more times at
        /// 300 ms intervals. Example: 5 gives five sends over about 1.2 s, and 0 or 1 gives one
        /// send. The client is closed in finally; errors with the matching HResult end silently,
        /// and all others are logged.
        /// </summary>
        private async Task SendUdpBroadcast(IPAddress ip, int times)
        {
            var udpClient = new UdpClient()
            {
                EnableBroadcast = true,
                MulticastLoopback = false
            };
            try
            {
                udpClient.Client.ExclusiveAddressUse = false;
                udpClient.Client.SetSocketOption(SocketOptionLevel.Socket,
                    SocketOptionName.ReuseAddress, true);
                udpClient.Client.Bind(new IPEndPoint(ip, DefaultPort));
                await udpClient.SendAsync(_buffer, _buffer.Length, BroadcastEndPoint);
                while (times > 1)
                {
                    await Task.Delay(300);
                    await udpClient.SendAsync(_buffer, _buffer.Length, BroadcastEndPoint);
                    times--;
                }
            }
            catch (Exception e)
            {
                if (e.HResult == -2147467259)
                {
                    return;
                }

                Log.Error($"Send Find Device Message Error! {ip} {DefaultPort}",
                    e);
            }
            finally
            {
                udpClient.Close();
            }
        }

        private async void ReceiveThread()
        {
            _udpRecvClient = new UdpClient()
            {
                MulticastLoopback = false,
                EnableBroadcast = true
            };
            _udpRecvClient.Client.ExclusiveAddressUse = false;
            _udpRecvClient.Client.SetSocketOption(SocketOptionLevel.Socket,
                SocketOptionName.ReuseAddress, true);
            _udpRecvClient.Client.Bind(new IPEndPoint(IPAddress.Any, DefaultPort));
            while (_continue)
            {
                try
                {
                    var recv = await _udpRecvClient.ReceiveAsync();
                    var endpoint = recv.RemoteEndPoint;
                    // Datagrams from this machine's listed addresses are dropped.
                    if (_hostIps != null && _hostIps.Contains(endpoint.Address)) continue; //host ip
                    var message = Encoding.Default.GetString(recv.Buffer);
                    // A received copy of the probe itself is ignored.
                    if (message == FindDeviceMessage)
                    {
                        continue;
                    }

                    // Skips senders whose address equals the IP of a camera already listed.
                    if (EC.CameraApi != null && EC.CameraApi.DeviceViewModel.WirelessCameras.Any(w => endpoint.Address.ToString() == w.Ip))
                    {
                        continue;
                    }

                    Log.Info($"收到来自{endpoint}的Udp广播消息: " + message);

                    _findCameraAction?.Invoke(message);
                }
                catch (Exception e)
                {
                    Log.Error("Udp Receive Error!", e);
                }
            }

            // Reached once _continue is false. After DisposeClients closes the socket, the pending
            // receive throws, the error is logged, and the loop then sees the cleared flag.
            _udpRecvClient.Close();
            Log.Info($"Receive Thread End! {_continue}");
        }

        public void Dispose()
        {
            // Only clears the loop flag, and the timer keeps firing. The receive loop exits after
            // its pending receive returns or fails.
            _continue = false;
        }

        /// <summary>
        /// Stops discovery and closes the receiving socket at once, which ends the receive loop.
        /// </summary>
        public void DisposeClients()
        {
            Dispose();
            _timer.Stop();
            _udpRecvClient?.Close();
        }
    }
}
