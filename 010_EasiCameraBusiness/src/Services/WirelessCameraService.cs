/*
 * Keeps one TcpCommunication per wireless camera IP in a dictionary guarded by _tcpLock, and turns
 * the commands those connections raise into board actions. AddTcpCommunication replaces a stale
 * entry, registers the new one at once and connects in the background, attaching handlers only
 * after the connection succeeds. Start, stop, rotate and mode-change commands run on the UI
 * dispatcher, where they insert, delete or transform the wireless camera slide and restore or
 * minimize the main window. DisConnect drops an entry and raises Disconnected. DeviceUtil's
 * FindSC08 and LostSC08 events add a camera entry at a fixed address or disconnect it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using EasiCamera.Communication;
using EasiCamera.Control.Elements_;
using EasiCamera.Helpers;
using EasiCamera.Util;

namespace EasiCamera.Business.Services
{
    public class WirelessCameraService : IWirelessCameraService, INotifyPropertyChanged
    {
        #region public event

        public event EventHandler<string> ProjectSucceed;
        public event EventHandler<string> ProjectStopped;
        public event EventHandler<string> Disconnected;
        public event EventHandler<string> FindWirelessCamera;
        public event EventHandler<string> ContrastStartProject;
        public event EventHandler<string> ContrastProjectAgain;

        #endregion

        #region private field

        /// <summary>
        /// Backing field for CanProject; starts as true.
        /// </summary>
        private bool _canProject = true;
        private bool _lastCanProject;
        /// <summary>
        /// Connections keyed by camera IP; every access to this dictionary is made under _tcpLock.
        /// </summary>
        private readonly Dictionary<string, TcpCommunication> _tcpCommunications = new Dictionary<string, TcpCommunication>();
        private readonly object _tcpLock = new object();

        #endregion

        #region ctor

        /// <summary>
        /// Subscribes to DeviceUtil's static events so that device arrival and removal reach this
        /// instance.
        /// </summary>
        public WirelessCameraService()
        {
            DeviceUtil.LostSC08 += DeviceUtil_LostSC08;
            DeviceUtil.FindSC08 += DeviceUtil_FindSC08;
        }

        /// <summary>
        /// Flags the device list for reordering, waits one second, then adds a camera entry with
        /// the fixed address, teacher mode and the 4K resolution value.
        /// </summary>
        private async void DeviceUtil_FindSC08(object sender, System.EventArgs e)
        {
            // 此属性用于排序，为了确保发生SCO8插入，SCO8一定排在第一位.
            EC.CameraApi.DeviceViewModel.IsSc08DeviceChanged = true;
            await Task.Delay(1000);
            EC.CameraApi.DeviceViewModel.AddWirelessCamera(new WirelessCameraInfo()
            {
                Ip = "192.168.199.1",
                DisplayName = "SC08",
                FirstConnected = "0",
                Mode = CameraMode.WirelessTeacherMode,
                CurrentResolution = ReservedValues.FourKResolution
            });
        }

        /// <summary>
        /// Uses the same fixed address as DeviceUtil_FindSC08, so any connection for that entry is
        /// torn down and Disconnected is raised.
        /// </summary>
        private void DeviceUtil_LostSC08(object sender, System.EventArgs e)
        {
            // 此属性用于排序，为了确保发生SCO8拔出，SCO8在发生插入前一定被排为第一位.
            EC.CameraApi.DeviceViewModel.IsSc08DeviceChanged = true;
            DisConnect("192.168.199.1");
        }

        #endregion

        #region public method

        /// <summary>
        /// Returns as soon as the entry is registered and the connect task is queued; it does not
        /// wait for the connection. If the IP already has a connected entry, that entry is kept and
        /// nothing new is created.
        /// </summary>
        public async Task AddTcpCommunication(string ip, int port)
        {
            // The lock covers the whole following if statement. A disconnected entry is detached
            // from every handler before Close, so its events no longer reach this service, and is
            // then removed.
            lock (_tcpLock)
            if (_tcpCommunications.ContainsKey(ip))
            {
                if (_tcpCommunications[ip].IsClientConnected())
                {
                    return;
                }

                if (_tcpCommunications[ip] != null)
                {
                    _tcpCommunications[ip].StartProjection -= TcpCommunicationOnStartProjection;
                    _tcpCommunications[ip].StopProjection -= TcpCommunicationOnStopProjection;
                    _tcpCommunications[ip].Rotate -= TcpCommunicationOnRotate;
                    _tcpCommunications[ip].Disconnected -= TcpCommunicationOnDisConnected;
                    _tcpCommunications[ip].ModeChanged -= TcpCommunicationOnModeChanged;

                    _tcpCommunications[ip].Close();
                }

                _tcpCommunications.Remove(ip);
                Sytazo.IO.Log.Info($"无线展台 {ip} 的tcp连接已断开，从字典中移除。");
            }

            try
            {
                var communication = new TcpCommunication();
                // The entry is registered before connecting, so a second call for the same IP
                // during a pending attempt finds it unconnected, closes it and replaces it. Add
                // throws on a duplicate key, and the catch logs that.
                lock (_tcpLock)
                    _tcpCommunications.Add(ip, communication);

                // Not awaited. If the connect fails, the entry stays in the dictionary
                // unconnected, and the next AddTcpCommunication for that IP replaces it.
                Task.Run(async () =>
                {
                    if (!await communication.TryStartTcpClientAsync(ip, port))
                    {
                        Sytazo.IO.Log.Error($"尝试与{ip}:{port}创建Tcp连接失败！");
                        return;
                    }
                    // Handlers are attached only after a successful connect. The time-verify and
                    // state-query commands are sent after that.
                    communication.StartProjection += TcpCommunicationOnStartProjection;
                    communication.StopProjection += TcpCommunicationOnStopProjection;
                    communication.Rotate += TcpCommunicationOnRotate;
                    communication.ModeChanged += TcpCommunicationOnModeChanged;
                    communication.Disconnected += TcpCommunicationOnDisConnected;
                    communication.TrySendData(WirelessTcpCmds.VerifyTimeCmd, TimeStampHelper.GetVerifyTimeArgs());
                    communication.TrySendData(WirelessTcpCmds.GetDvStateCmd);
                });
            }
            catch (Exception e)
            {
                Sytazo.IO.Log.Error("Add Tcp Communication Error,", e);
            }
        }

        /// <summary>
        /// Closes the live image only when the camera on the current slide switches to a mode other
        /// than WirelessTeacherMode.
        /// </summary>
        private void TcpCommunicationOnModeChanged(object sender, (string ip, CameraMode mode) e)
        {
            // Dispatched to the UI thread because it reads and closes elements of the current
            // slide. Only the first wireless camera brush on the slide is checked.
            var (ip, mode) = e;
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var currentBrush = EC.BoardApi.CurrentSlide.Elements.OfType<WirelessCameraVisualBrush>().FirstOrDefault();
                if (currentBrush?.Camera?.Ip == ip && mode != CameraMode.WirelessTeacherMode)
                {
                    currentBrush?.Close();
                    NotifyUtil.ShowChangeModeTip();
                }
            });
        }

        private void TcpCommunicationOnDisConnected(object sender, string ip)
        {
            DisConnect(ip);
        }

        /// <summary>
        /// Detaches, closes and removes the IP's connection when present. Disconnected is raised
        /// and the FTP task removed even when the IP was not in the dictionary.
        /// </summary>
        private void DisConnect(string ip)
        {
            lock (_tcpLock)
            if (_tcpCommunications.ContainsKey(ip))
            {
                _tcpCommunications[ip].StartProjection -= TcpCommunicationOnStartProjection;
                _tcpCommunications[ip].StopProjection -= TcpCommunicationOnStopProjection;
                _tcpCommunications[ip].Rotate -= TcpCommunicationOnRotate;
                _tcpCommunications[ip].Disconnected -= TcpCommunicationOnDisConnected;
                _tcpCommunications[ip].ModeChanged -= TcpCommunicationOnModeChanged;
                _tcpCommunications[ip].Close();
                _tcpCommunications.Remove(ip);
            }
            OnDisconnected(ip);
            EC.FtpService.RemoveFtpTask(ip);
        }

        private void TcpCommunicationOnRotate(object sender, string ip)
        {
            // The brush is looked up on the event's thread, while the rotation and refit run on
            // the dispatcher. Nothing happens unless the current slide's first camera brush shows
            // this IP.
            var visualBrush = EC.BoardApi.CurrentSlide.Elements.OfType<WirelessCameraVisualBrush>().FirstOrDefault();
            if (visualBrush != null && visualBrush.Camera?.Ip == ip)
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    ((TransformSlide)EC.BoardApi.CurrentSlide).RotateClockwise();
                    ((TransformSlide)EC.BoardApi.CurrentSlide).MakeElementAdaptToSlide(visualBrush);
                });
            }
        }

        /// <summary>
        /// In contrast view, a minimized window is only restored, so ContrastStartProject is raised
        /// only when the window was already visible. Elsewhere the window is restored, and if the
        /// current slide shows another camera, that brush is closed and its slide deleted before a
        /// slide for this IP is inserted and shown. A slide already showing this IP is left as it
        /// is.
        /// </summary>
        private void TcpCommunicationOnStartProjection(object sender, string ip)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (EC.BoardApi.CurrentFunctionModule == FunctionModule.ContrastView)
                {
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        Application.Current.MainWindow.WindowState = WindowState.Maximized;
                        return;
                    }
                    OnContrastStartProject(ip);
                }
                else
                {
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        Application.Current.MainWindow.WindowState = WindowState.Maximized;
                    }
                    var currentVisualBrush = GetCurrentVisualBrush();
                    var currentIp = currentVisualBrush?.Camera?.Ip;
                    if (currentIp != ip)
                    {
                        if (currentIp != null)
                        {
                            currentVisualBrush?.Close();
                            EC.BoardApi.DeleteSlide(Slide.GetSlide(currentVisualBrush));
                        }
                        // ProjectSucceed, which also sets StartProjecting, is raised only when the
                        // slide insert succeeds.
                        if (SlideHelper.TryInsertWirelessCameraSlide(ip, out int index))
                        {
                            EC.BoardApi.GoToSlide(index);
                            OnProjectSucceed(ip);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Mirrors the start handler: in contrast view it restores a minimized window or raises
        /// ContrastProjectAgain. Otherwise, when the current slide shows this IP, a maximized
        /// window is minimized and the camera slide removed, a minimized window is maximized, and a
        /// window in normal state is left alone.
        /// </summary>
        private void TcpCommunicationOnStopProjection(object sender, string ip)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (EC.BoardApi.CurrentFunctionModule == FunctionModule.ContrastView)
                {
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        Application.Current.MainWindow.WindowState = WindowState.Maximized;
                        return;
                    }
                    OnContrastProjectAgain(ip);
                }
                else
                {
                    var currentVisualBrush = GetCurrentVisualBrush();
                    var currentIp = currentVisualBrush?.Camera?.Ip;
                    if (currentIp == ip)
                    {
                        if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
                        {
                            Application.Current.MainWindow.WindowState = WindowState.Minimized;
                            if (currentIp != null)
                            {
                                currentVisualBrush?.Close();
                                EC.BoardApi.DeleteSlide(Slide.GetSlide(currentVisualBrush));
                            }
                        }
                        else if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                        {
                            Application.Current.MainWindow.WindowState = WindowState.Maximized;
                        }
                    }
                }
            });
        }

        private WirelessCameraVisualBrush GetCurrentVisualBrush()
        {
            return EC.BoardApi.CurrentSlide.Elements.OfType<WirelessCameraVisualBrush>().FirstOrDefault();
        }


        /// <summary>
        /// 移除TcpCommunication
        /// </summary>
        /// <param name="ip"></param>
        public void DeleteTcpCommunication(string ip)
        {
            // Unlike DisConnect, this closes and removes the entry without detaching handlers or
            // raising Disconnected. An unknown IP is ignored.
            lock (_tcpLock)
            {
                if (!_tcpCommunications.ContainsKey(ip))
                {
                    return;
                }
                _tcpCommunications[ip].Close();
                _tcpCommunications.Remove(ip);
            }
        }

        /// <summary>
        /// 发送指令
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="cmd"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool TrySendCommand(string ip, byte[] cmd, byte[] value = null)
        {
            // An IP with no entry makes the dictionary indexer throw KeyNotFoundException. That,
            // like any send error that throws, is logged and returned as false.
            try
            {
                lock (_tcpLock)
                    return _tcpCommunications[ip].TrySendData(cmd, value);
            }
            catch (Exception e)
            {
                Sytazo.IO.Log.Error("Send Command Error!", e);
                return false;
            }
        }


        /// <summary>
        /// Set true by OnProjectSucceed and false by OnProjectStopped and OnDisconnected; it raises
        /// no PropertyChanged.
        /// </summary>
        public bool StartProjecting { get; private set; }

        public bool CanProject
        {
            get => _canProject;
            // Raises PropertyChanged on every set, even when the value is unchanged.
            set
            {
                _canProject = value;
                OnPropertyChanged();
            }
        }

        #endregion

        /// <summary>
        /// Passes the RTSP state to the IP's connection through SetRtspStateAndRestartTimer. IPs
        /// with no entry are ignored.
        /// </summary>
        public void OnWirelessCameraRtspConnected(string ip)
        {
            lock (_tcpLock)
            if (_tcpCommunications.ContainsKey(ip))
            {
                _tcpCommunications[ip].SetRtspStateAndRestartTimer(true);
            }
        }

        public void OnWirelessCameraRtspDisconnected(string ip)
        {
            lock (_tcpLock)
            if (_tcpCommunications.ContainsKey(ip))
            {
                _tcpCommunications[ip].SetRtspStateAndRestartTimer(false);
            }
        }

        /// <summary>
        /// Shares DisConnect with the TCP disconnect handler, so the same teardown and Disconnected
        /// event follow.
        /// </summary>
        public void OnWirelessCameraDisconnected(string ip)
        {
            DisConnect(ip);
        }

        #region event method

        // 投影成功
        private void OnProjectSucceed(string ip)
        {
            StartProjecting = true;
            ProjectSucceed?.Invoke(this, ip);
        }

        // 投影停止
        private void OnProjectStopped(string ip)
        {
            StartProjecting = false;
            ProjectStopped?.Invoke(this, ip);
        }

        // 无线展台断开连接
        private void OnDisconnected(string ip)
        {
            StartProjecting = false;
            Disconnected?.Invoke(this, ip);
        }

        // 发现无线展台
        public void OnFindWirelessCamera(string msg)
        {
            // Public, unlike the other event raisers here, and passes its message through
            // unchanged.
            FindWirelessCamera?.Invoke(this, msg);
        }

        // 在比对中打开无线展台
        private void OnContrastStartProject(string ip)
        {
            ContrastStartProject?.Invoke(this, ip);
        }

        // 在比对中重新打开
        private void OnContrastProjectAgain(string ip)
        {
            ContrastProjectAgain?.Invoke(this, ip);
        }

        #endregion

        #region changed event

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName, so the call in CanProject's setter reports
        /// CanProject.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
