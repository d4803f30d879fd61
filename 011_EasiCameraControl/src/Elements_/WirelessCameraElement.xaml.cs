/*
 * Plays a wireless camera's RTSP stream through MfxPlayer and tears the element down when the link
 * cannot be kept. The constructor picks the transport from the camera's stored record, or from the
 * global UseTcp setting when there is no record or the record says Auto. It picks the decode mode
 * from a config string and then starts playback at once. The connection-status handler drives two
 * one-shot timers. One runs for 3 s when a stream that had connected drops. The other runs for 20
 * s while no connection has ever formed. Both timers end by reporting the disconnect to the
 * service and calling Close. Pause, Close and unloading stop the player with different flags, and
 * the handler reads those flags.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.IO;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Localization;
using Sytazo.Windows.Notifications;
using MfxPlayer;

namespace EasiCamera.Control.Elements_
{
    /// <summary>
    ///WirelessCameraElement.xaml 的交互逻辑
    /// </summary>
    public partial class WirelessCameraElement : Element
    {
        /// <summary>
        /// The camera address given to the constructor. It builds the stream URL and identifies the
        /// camera in every service callback.
        /// </summary>
        public string Ip { get; }
        public ImageSource CurrentImage => MfxPlayer?.Source;
        /// <summary>
        /// Defaults to 3840x2160 and changes only through SetResolution. The width and height
        /// passed to the constructor size the player but leave this value alone.
        /// </summary>
        public CamResolution Resolution { get; private set; } = new CamResolution
        {
            Width = 3840,
            Height = 2160
        };

        private readonly string _url;
        private readonly global::MfxPlayer.MfxPlayer.DecodeMode _decodeMode;
        private readonly global::MfxPlayer.MfxPlayer.TransportType _transportType;

        /// <summary>
        /// Both timeouts are in seconds.
        /// </summary>
        private const int DisconnectTimeOut = 3;
        private const int CantConnectTimeOut = 20;

        private DispatcherTimer _disconnectTimer;
        private DispatcherTimer _cantConnectTimer;

        /// <summary>
        /// Makes sure the cant-connect timer is armed only once per stretch without a connection. A
        /// Connected status clears it.
        /// </summary>
        private bool _isCantConnectTimerStarted;
        /// <summary>
        /// Set only by Close. A later Disconnected then skips both timers and unsubscribes the
        /// handler.
        /// </summary>
        private bool _isClose;
        /// <summary>
        /// True from a Connected status until the next processed Disconnected. It decides which
        /// timer a drop arms.
        /// </summary>
        private bool _isConnected;
        /// <summary>
        /// Lets the handler ignore the Disconnected status that Pause's Stop produces.
        /// </summary>
        private bool _isPause;

        public WirelessCameraElement(string ip, int width = 3840, int height = 2160)
        {
            InitializeComponent();
            Ip = ip;
            _url = @"rtsp://" + ip + "/live";
            MfxPlayer.SetMfxPlayerSize(width, height);

            // 设置传输类型
            var camera = EC.CameraApi.DeviceViewModel.WirelessCameras.FirstOrDefault(w => w.Ip == ip);
            // The stored TransportType is compared as an int. Any stored value other than Auto or
            // Tcp becomes Udp.
            if (camera != null && camera.TransportType != (int)global::MfxPlayer.MfxPlayer.TransportType.Auto)
            {
                if (camera.TransportType == (int)global::MfxPlayer.MfxPlayer.TransportType.Tcp)
                {
                    _transportType = global::MfxPlayer.MfxPlayer.TransportType.Tcp;
                }
                else
                {
                    _transportType = global::MfxPlayer.MfxPlayer.TransportType.Udp;
                }
            }
            else
            {  // 未知类型(第一次连接),使用全局匹配
                if (EC.AppConfig.ConfigData.UseTcp)
                {
                    _transportType = global::MfxPlayer.MfxPlayer.TransportType.Tcp;
                }
                else
                {
                    _transportType = global::MfxPlayer.MfxPlayer.TransportType.Udp;
                }
            }

            // 设置解码模式
            switch (EC.AppConfig.ConfigData.DecodeMode)
            {
                case "1":
                    _decodeMode = global::MfxPlayer.MfxPlayer.DecodeMode.Auto;
                    break;
                case "2":
                    _decodeMode = global::MfxPlayer.MfxPlayer.DecodeMode.Hardware_Intel;
                    break;
                case "3":
                    _decodeMode = global::MfxPlayer.MfxPlayer.DecodeMode.Hardware_Nvidia;
                    break;
                default:
                    _decodeMode = global::MfxPlayer.MfxPlayer.DecodeMode.Software;
                    break;
            }

            _disconnectTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(DisconnectTimeOut)
            };

            // The tick stops its own timer so it fires once. It unsubscribes the handler first, so
            // status changes raised afterwards, including any during Close, no longer reach it.
            _disconnectTimer.Tick += (sender, args) =>
            {
                _disconnectTimer.Stop();
                MfxPlayer.OnConnectionStatusChanged -= MfxPlayerOnOnConnectionStatusChanged;
                EC.WirelessCameraService.OnWirelessCameraDisconnected(Ip);
                Close();
            };

            _cantConnectTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(CantConnectTimeOut),
            };
            // The notification is awaited before the service is told and Close runs, so the
            // element stays open while the message is shown. The handler stays subscribed here.
            // Close sets _isClose, so the next Disconnected removes the handler.
            _cantConnectTimer.Tick += async (sender, args) =>
            {
                _cantConnectTimer.Stop();
                await EC.CameraNotification.ShowNotificationAsync(Lang.Get("Lang.WirelessTip.CantConnect"), Lang.Get("Lang.NotiCaption"), true,
                        MessageCommand.Ok);
                EC.WirelessCameraService.OnWirelessCameraDisconnected(Ip);
                Close();
            };

            // The handler is subscribed before Play so the first status the player reports is not
            // missed.
            MfxPlayer.OnConnectionStatusChanged += MfxPlayerOnOnConnectionStatusChanged;
            MfxPlayer.Play(_url, _transportType, _decodeMode);
            // Unloading stops the player without setting _isClose.
            Unloaded += OnUnloaded;
        }

        // 已停止或正在建立连接，均认为是无连接的状况
        public bool IsPlaying => _isConnected;

        private void MfxPlayerOnOnConnectionStatusChanged(global::MfxPlayer.MfxPlayer.ConnectionStatus status)
        {
            switch (status)
            {
                // A successful connection cancels both timers and re-arms the cant-connect logic
                // for any later stretch without a connection.
                case global::MfxPlayer.MfxPlayer.ConnectionStatus.Connected:
                    //已建立连接
                    _isConnected = true;
                    EC.WirelessCameraService.OnWirelessCameraRtspConnected(Ip);
                    Log.Info("Ip为 " + Ip + " 的展台rtsp连接已建立");
                    // 断连计数器停止计数
                    _disconnectTimer.Stop();
                    // 能连计数器停止计数
                    _cantConnectTimer.Stop();
                    // 能连计数器状态设置为未开始计数
                    _isCantConnectTimerStarted = false;
                    break;
                case global::MfxPlayer.MfxPlayer.ConnectionStatus.Connecting:
                    Log.Info("Ip为 " + Ip + " 的展台正在创建rtsp连接");
                    break;
                case global::MfxPlayer.MfxPlayer.ConnectionStatus.Disconnected:

                    // A paused stream's Disconnected is logged only. The service is not told, no
                    // timer starts, and _isConnected keeps its value, so IsPlaying can stay true
                    // while paused.
                    if (_isPause)
                    {
                        Log.Info("无线展台当前处于暂停状态。");
                        break;
                    }
                    Log.Info("Ip为 " + Ip + " 的展台rtsp连接已断开");
                    EC.WirelessCameraService.OnWirelessCameraRtspDisconnected(Ip);
                    // No timer is armed for this one fixed address or after Close.
                    if (Ip != @"192.168.199.1" && !_isClose)
                    {
                        //曾经连接成功过， 使用断连计数器
                        if (_isConnected)
                        {
                            // Example: a connected stream drops, and if no Connected status
                            // arrives within 3 s, the tick reports the disconnect and closes the
                            // element.
                            _disconnectTimer.Start();
                        }
                        else if (!_isCantConnectTimerStarted)
                        {
                            //从未连接成功过，并且能连计数器未开始时，使用可连计数器
                            _isCantConnectTimerStarted = true;
                            _cantConnectTimer.Start();
                        }
                    }

                    // After Close, the first Disconnected detaches the handler, so later statuses
                    // from the player are ignored.
                    if (_isClose)
                    {
                        MfxPlayer.OnConnectionStatusChanged -= MfxPlayerOnOnConnectionStatusChanged;
                    }
                    // Cleared last, so a further Disconnected before a reconnect is treated as
                    // never connected and arms the 20 s timer if it is not already armed.
                    _isConnected = false;
                    break;
            }
        }

        public void SetResolution(int width, int height)
        {
            Resolution = new CamResolution
            {
                Width = (uint)width,
                Height = (uint)height
            };
        }

        /// <summary>
        /// Clears the pause flag and reopens the same URL with the transport and decode mode fixed
        /// at construction.
        /// </summary>
        public void Play()
        {
            _isPause = false;
            MfxPlayer.Play(_url, _transportType, _decodeMode);
        }

        /// <summary>
        /// 暂停连接无线展台
        /// </summary>
        public void Pause()
        {
            // The flag is set before Stop so that the Disconnected caused by Stop is recognised as
            // a pause.
            _isPause = true;
            MfxPlayer.Stop();
        }

        /// <summary>
        /// 主动断开连接
        /// </summary>
        public void Close()
        {
            // Clearing the pause flag makes the resulting Disconnected go through the handler.
            // Setting _isClose keeps that Disconnected from arming timers.
            _isPause = false;
            _isClose = true;
            _disconnectTimer.Stop();
            _cantConnectTimer.Stop();
            MfxPlayer.Stop();
            MfxPlayer.Close();
        }

        /// <summary>
        /// 被动断开连接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Same teardown as Close, except that _isClose stays false.
            _isPause = false;
            _disconnectTimer.Stop();
            _cantConnectTimer.Stop();
            MfxPlayer.Stop();
            MfxPlayer.Close();
        }
    }
}
