/*
 * Links one HID camera, identified by vendor and product id, to the application. It registers the
 * device, subscribes to the data report event and turns incoming frames into key actions, LED
 * state, heartbeat replies and the MCU version. Reports arrive on a communication thread and are
 * marshalled onto the UI dispatcher before DataProcess runs, so key handlers, timers and property
 * changes run there. Key presses share one debounce record: a key id plus a flag that one of two
 * dispatcher timers clears again. Regist must run before any frames are delivered; Release undoes
 * it, and Regist calls Release first.
 */
using System.Windows;

namespace EasiCamera.Business
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows.Threading;

    using Sytazo.IO;
    using Sytazo.Linq;
    using Sytazo.Windows.Threading;

    using HidLibrary;

    using EasiCamera.Annotations;
    using EasiCamera.Business.Helpers;
    using EasiCamera.Communication;
    using EasiCamera.Communication.Remoting;
    using EasiCamera.Helpers;

    public class CommonHidComponent : INotifyPropertyChanged, IHidComponent
    {
        // 统一声明热键执行时间
        private readonly DispatcherTimer _executeTimer = new DispatcherTimer();
        /// <summary>
        /// Shorter cooldown used only for the zoom keys (debounce ids 4 and 5), so holding zoom
        /// repeats faster than the other keys, which wait on the 800 ms timer.
        /// </summary>
        private readonly DispatcherTimer _zoomExecuteTimer = new DispatcherTimer();

        /// <summary>
        /// Starts with no last key (-1) and execution allowed, so the first press of any key runs.
        /// It is a struct held in a field, so the timer handlers and StartResetKeyPressState change
        /// this stored value in place.
        /// </summary>
        private KeyPressedState _keyPressedState = new KeyPressedState(-1, true);

        private string _mcuVersion;

        private readonly int _maxRepeatCount = 10;
        /// <summary>
        /// Counts retries across every failed Regist on this instance; it is only ever incremented.
        /// </summary>
        private int _registerHidRepeatCount = 0;

        private readonly int _vid;

        private readonly int _pid;

        private bool _isLedOn;

        private volatile bool _hasReleasing = false;

        public bool IsLedOn
        {
            get
            {
                return _isLedOn;
            }
            // The camera API value is written on every set, even when unchanged; only the local
            // field and PropertyChanged depend on an actual change.
            set
            {
                // 这个顺序不可更改,与设备交互时取值的顺序有关
                EC.CameraApi.IsLedOn = value;
                if (_isLedOn != value)
                {
                    _isLedOn = value;
                    this.OnPropertyChanged("IsLedOn");
                }
            }
        }

        public string McuVersion
        {
            get
            {
                return _mcuVersion;
            }
            // Because the field starts as null, the first Release, which assigns an empty string,
            // already counts as a change and raises both events.
            set
            {
                if (_mcuVersion != value)
                {
                    EC.CameraApi.McuVersion = value;
                    _mcuVersion = value;
                    this.OnPropertyChanged("McuVersion");
                    OnMcuVersionUpdate?.Invoke(this, value);
                }
            }
        }

        public CommonHidComponent(int vid, int pid)
        {
            _vid = vid;
            _pid = pid;
            // 初始化定时器
            _executeTimer.Interval = TimeSpan.FromMilliseconds(800);
            _executeTimer.Tick += ExecuteTimer_Tick;

            _zoomExecuteTimer.Interval = TimeSpan.FromMilliseconds(90);
            _zoomExecuteTimer.Tick += ZoomExecuteTimer_Tick;
        }

        /// <summary>
        /// Logs the frame as space-separated hex unless it is four bytes or shorter or its fourth
        /// byte is 0x04, then writes it to the device with this component's ids. Several callers
        /// invoke it without awaiting, so one write can still be pending when the next starts.
        /// </summary>
        public async Task SendCommand(byte[] cmdData)
        {
            if (cmdData.Length > 4 && cmdData[3] != 0x04)
            {
                StringBuilder sb = new StringBuilder();
                cmdData.ForEach(t => sb.Append($"{t:X2}  "));
                Log.Info($"Send data to hardware:{sb}");
            }
            await HidDeviceCommunication.WriteCmdToHardware(_vid, _pid, cmdData);
        }

        #region Time Event

        /// <summary>
        /// Each tick ends the cooldown started in StartResetKeyPressState and stops its timer, so a
        /// timer fires once per accepted press rather than repeatedly.
        /// </summary>
        private void ExecuteTimer_Tick(object sender, EventArgs e)
        {
            _keyPressedState.CanExecute = true;
            _executeTimer.Stop();
        }

        private void ZoomExecuteTimer_Tick(object sender, EventArgs e)
        {
            _keyPressedState.CanExecute = true;
            _zoomExecuteTimer.Stop();
        }

        #endregion Time Event
        /// <summary>
        /// 摄像头数据处理
        /// </summary>
        /// <param name="reportData"></param>
        public virtual void DataProcess(HidReport reportData)
        {
            var recData = reportData.Data;

            // Frames are recognised by the header bytes 0xBB 0xCC; byte 2 selects the message kind
            // and later bytes carry its payload. Each kind has its own if, so a frame is tested
            // against every branch, though one type byte can match only one.
            if (recData != null && recData.Length > 3 && recData[0] == 0xbb && recData[1] == 0xcc)
            {
                // 按键
                if (recData[2] == 0x01)
                {
                    // Key frames are dropped entirely while image enhancement runs, before any
                    // handler reports an event.
                    if (!CanExcuteKeyPressHandler())
                    {
                        return;
                    }
                    // Hardware key numbers match the handler names, but the handlers use other
                    // debounce ids: key 1 uses id 5, key 2 id 4, key 3 id 3, key 4 id 2, key 5 id
                    // 1.
                    switch (recData[3])
                    {
                        case 1: // 放大按键
                            CameraApi_Key1Pressed();
                            break;
                        case 2: // 缩小按键
                            CameraApi_Key2Pressed();
                            break;
                        case 3: // 最小化按键
                            CameraApi_Key3Pressed();
                            break;
                        case 4: // 旋转按键
                            CameraApi_Key4Pressed();
                            break;
                        case 5: // 拍照按键
                            CameraApi_Key5Pressed();
                            break;
                    }
                }

                // LED灯
                if (recData[2] == 0x02 && recData.Length > 8)
                {
                    // Byte 6 equal to 1 means on; any other value means off. The state is applied
                    // only when this component belongs to the current camera controller, so
                    // another attached camera cannot change the shown LED state.
                    var ledState = recData[6] == 1;
                    if (EC.CameraApi.CurrentCameraController.HidComponent == this)
                    {
                        this.IsLedOn = ledState;
                    }
                }

                // 心跳
                if (recData[2] == 0x04 && recData.Length >= 4)
                {
                    // Only heartbeat subtype 1 gets a reply, and the reply is started without
                    // waiting for it.
                    if (recData[3] == 1)
                    {
                        this.ResponseHeartbeat(reportData.Reporter.Attributes.VendorId,
                                reportData.Reporter.Attributes.ProductId);
                    }
                }

                // 硬件响应软件下发的控制LED灯指令
                if (recData[2] == 0x05 && recData.Length >= 8)
                {
                    // Unlike the LED report above, this acknowledgement updates IsLedOn without
                    // checking the current controller.
                    var ledState = recData[6] == 1;
                    this.IsLedOn = ledState;
                }

                // MCU版本号
                if (recData[2] == 0x06 && recData.Length >= 12)
                {
                    // The four bytes at offsets 6 to 9 become an eight-character upper-case hex
                    // string; for example 01 02 0A FF gives "01020AFF".
                    var sbMcuVersion = new StringBuilder();
                    byte[] mcuVersionBuffer = new byte[4];
                    Array.Copy(recData, 6, mcuVersionBuffer, 0, mcuVersionBuffer.Length);
                    mcuVersionBuffer.ForEach(x => sbMcuVersion.Append(x.ToString("X2")));
                    this.McuVersion = sbMcuVersion.ToString();
                }
            }
        }

        /// <summary>
        /// 响应心跳
        /// </summary>
        /// <param name="vid"></param>
        /// <param name="pid"></param>
        private async void ResponseHeartbeat(int vid, int pid)
        {
            await this.SendCommand(CommonCommandSet.HeartbeatResponse);
        }

        /// <summary>
        /// 解析Mcu上报的数据
        /// </summary>
        /// <param name="hidData">数据</param>
        /// <returns>json</returns>
        protected virtual string McuDataAnalyse(byte[] hidData)
        {
            if (hidData == null || hidData.Length <= 5)
            {
                return string.Empty;
            }

            return string.Empty;
        }

        private bool CanExcuteKeyPressHandler()
        {
            return !EC.ImageEnhanceService.IsEnhanceRunning;
        }

        /// <summary>
        /// Null-checked raise helpers for derived classes; the handler runs synchronously on the
        /// caller's thread.
        /// </summary>
        protected void InvokeEventHandler(EventHandler handler, object sender, EventArgs args)
        {
            if (handler != null)
            {
                handler(sender, args);
            }
        }

        protected void InvokeEventHandler<T>(EventHandler<T> handler, object sender, T args)
        {
            if (handler != null)
            {
                handler(sender, args);
            }
        }

        #region 摄像头按键

        private void CameraApi_Key5Pressed()
        {
            // When capture is not possible, the user gets a localized tip and the board is asked
            // to bring the selected item into view instead of capturing.
            if (!EC.CameraApi.CanCaptureImage)
            {
                EC.Notification.ShowInfoSmartly(Sytazo.Windows.Localization.Lang.Get("Lang.Info.TakePhotoReturnToCamera"));
                EC.BoardApi.RaiseTryToSetSelectedItemVisible();
            }
            else
            {
                // The event is reported before the debounce check, so every key frame that reaches
                // here is counted even if the cooldown then drops it.
                EC.EventReporter.ReportEvent("hw_captureImage");
                if (this.CanKeyExecute(1) && CommandHelper.CanCaptureImage())
                {
                    ECCommands.ExecuteCommand(ECCommands.CaptureImage);
                    // 拍摄图片也会引起图片出现或者编辑窗口，可能会遮盖其他窗口
                    StartResetKeyPressState(1);
                }
            }
        }

        private void CameraApi_Key4Pressed()
        {
            EC.EventReporter.ReportEvent("hw_rotateCounterClockwise");
            if (this.CanKeyExecute(2) && CommandHelper.CanRotate())
            {
                PictureOperateController.CurrentController.RotateCounterClockwise();
                StartResetKeyPressState(2);
                
            }
        }

        private void CameraApi_Key3Pressed()
        {
            EC.EventReporter.ReportEvent("hw_boot");
            if (this.CanKeyExecute(3))
            {
                // 最大化最小化按键
                if (System.Windows.Application.Current.MainWindow.WindowState == WindowState.Minimized)
                {
                    // A minimized window is restored as maximized, not to its earlier state; any
                    // other state minimizes through the command.
                    System.Windows.Application.Current.MainWindow.WindowState = WindowState.Maximized;
                }
                else
                {
                    ECCommands.ExecuteCommand(ECCommands.Minimize);
                }

                StartResetKeyPressState(3);
            }
        }

        private void CameraApi_Key2Pressed()
        {
            EC.EventReporter.ReportEvent("hw_zoomOut");
            if (this.CanKeyExecute(4))
            {
                ECCommands.ExecuteCommand(ECCommands.ZoomOut);
                StartResetKeyPressState(4);
            }
        }
        private void CameraApi_Key1Pressed()
        {
            EC.EventReporter.ReportEvent("hw_zoomIn");
            if (this.CanKeyExecute(5))
            {
                ECCommands.ExecuteCommand(ECCommands.ZoomIn);
                StartResetKeyPressState(5);
            }
        }

        /// <summary>
        /// Example: zoom-in at 0 ms runs, another zoom-in at 50 ms is dropped, and one at 100 ms
        /// runs after the 90 ms tick; a rotate at 50 ms would run at once because it is a different
        /// key.
        /// </summary>
        private bool CanKeyExecute(int key)
        {
            return _keyPressedState.LastKeyPressed != key || _keyPressedState.CanExecute;
        }

        /// <summary>
        /// Records the key, blocks its repeats and restarts the matching timer; Stop before Start
        /// makes the interval count from this press. Both timers clear the same flag, so a still
        /// running zoom timer also ends the cooldown of a key pressed after it.
        /// </summary>
        private void StartResetKeyPressState(int lastKey)
        {
            _keyPressedState.LastKeyPressed = lastKey;
            _keyPressedState.CanExecute = false;
            if (lastKey == 4 || lastKey == 5)
            {
                // 缩小或旋转应该尽快第二次响应，不然会经常出现摄像头回退情况
                _zoomExecuteTimer.Stop();
                _zoomExecuteTimer.Start();
            }
            else
            {
                _executeTimer.Stop();
                _executeTimer.Start();
            }
        }

        #endregion

        #region INotifyProperty

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised with the new version string whenever McuVersion changes, including the empty
        /// string set by Release.
        /// </summary>
        public event EventHandler<string> OnMcuVersionUpdate;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region IHidComponent

        /// <summary>
        /// Releases first, which turns the LED off and clears the MCU version. On success the
        /// handler is removed before it is added so repeated registrations leave one subscription,
        /// then the touch light is switched on and LED state and MCU version are requested, their
        /// answers coming back through DataProcess. On failure a retry is scheduled after 500 ms
        /// and false is returned at once.
        /// </summary>
        public bool Regist()
        {
            // 先执行一次起到初始化作用
            // 解决1S中产生两个摄像头的问题
            Release();
            // Cleared again after Release set it, marking the component active.
            _hasReleasing = false;
            bool registSuccessed = HidDeviceCommunication.RegisterHidDevice(_vid, _pid);
            if (registSuccessed)
            {
                HidDeviceCommunication.DataReport -= HidDeviceCommunication_DataReport;
                HidDeviceCommunication.DataReport += HidDeviceCommunication_DataReport;

                // 注册成功后再打开灯，保证初始化顺序
                TurnOnTouchLight();
                SendCommand(CommonCommandSet.GetLEDLight);
                SendCommand(CommonCommandSet.GetMCUVersion);
            }
            else
            {
                Log.Info("Begin to regiest hid device loopback after 500ms.");
                DispatcherTask.Start(500, RegisterHidDeviceAndCheck);
            }
            return registSuccessed;
        }

        // 此方法是为了解决下发控制灯命令时，摄像头已经丢失 的场景
        private void RegisterHidDeviceAndCheck()
        {
            Log.Info("Begin to regist hid device again.");
            // Calls with counts 1 to 9 call Regist again and the tenth does nothing, so at most
            // nine retries happen over the instance's lifetime.
            _registerHidRepeatCount++;
            if (_registerHidRepeatCount < _maxRepeatCount)
            {
                Regist();
            }
        }

        private void HidDeviceCommunication_DataReport(object sender, HidReport e)
        {
            // The event is raised on the HidDeviceCommunication type, so this handler filters by
            // vendor and product id after logging; frames of kind 0x04 are left out of the log.
            if (e.Data.Length > 3 && e.Data[0] == 0xbb && e.Data[1] == 0xcc && e.Data[2] != 0x04)
            {
                StringBuilder sb = new StringBuilder();
                e.Data.ForEach(t => sb.Append($"{t:X2}  "));
                Log.Info($"Receive data from hadware {e.Reporter}, data:{sb}");
            }
            // Dispatcher.Invoke blocks the reporting thread until DataProcess finishes on the UI
            // thread; nothing is processed once Application.Current is null.
            if (e.Reporter.Attributes.VendorId == _vid && e.Reporter.Attributes.ProductId == _pid && System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    this.DataProcess(e);
                });
            }
        }

        public void Release()
        {
            // The LED off command is started before the device is released; TurnOffLight is async
            // void, so its write is only begun here, not awaited.
            _hasReleasing = true;
            TurnOffLight();
            HidDeviceCommunication.DataReport -= HidDeviceCommunication_DataReport;
            HidDeviceCommunication.ReleaseHidDevice(_vid, _pid);
            McuVersion = string.Empty;
        }

        /// <summary>
        /// A level above 0 is sent as one more byte after the on command; 0 keeps the device's
        /// default brightness.
        /// </summary>
        public async void TurnOnLight(int level = 0)
        {
            // IsLedOn is set before the device answers, and only for the current controller's
            // component.
            if (EC.CameraApi.CurrentCameraController.HidComponent == this)
            {
                this.IsLedOn = true;
            }
            // The level is cast to byte, so only its low eight bits are sent; for example level 3
            // appends 0x03.
            await this.SendCommand(level == 0 ? CommonCommandSet.SetLedLightOn : CommonCommandSet.SetLedLightOn.Concat(new[] { (byte)level }).ToArray());
        }

        /// <summary>
        /// 关闭摄像头LED灯
        /// </summary>
        public async void TurnOffLight()
        {
            if (EC.CameraApi.CurrentCameraController.HidComponent == this)
            {
                this.IsLedOn = false;
            }
            await this.SendCommand(CommonCommandSet.SetLedLightOff);
        }

        /// <summary>
        /// 请求摄像头led状态，确认摄像头led状态
        /// </summary>
        public async void RequestLedState()
        {
            await this.SendCommand(CommonCommandSet.GetLEDLight);
        }

        /// <summary>
        /// The parameter order is pid then vid. Messages for other devices and strings that do not
        /// parse as HidMessage are ignored; accepted ones run synchronously on the UI dispatcher
        /// along the same key paths as hardware frames, but without the image enhancement check.
        /// </summary>
        public void HandleCameraHidMessage(int pid, int vid, string message)
        {
            if (pid == this._pid && vid == this._vid)
            {
                HidMessage msg;
                if (Enum.TryParse<HidMessage>(message, out msg))
                {
                    System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        switch (msg)
                        {
                            case HidMessage.Key1:
                                CameraApi_Key1Pressed();
                                break;
                            case HidMessage.Key2:
                                CameraApi_Key2Pressed();
                                break;
                            case HidMessage.Key3:
                                CameraApi_Key3Pressed();
                                break;
                            case HidMessage.Key4:
                                CameraApi_Key4Pressed();
                                break;
                            case HidMessage.Key5:
                                CameraApi_Key5Pressed();
                                break;
                            // 响应硬件主动打开LED灯的下发指令
                            case HidMessage.ResponseLedLightIsOn:
                                this.IsLedOn = true;
                                break;
                            // 响应硬件主动关闭LED灯的下发指令
                            case HidMessage.ResponseLedLightIsOff:
                                this.IsLedOn = false;
                                break;
                        }
                    }));
                }
            }

        }
        #endregion

        #region Touch
        public void TurnOnTouchLight()
        {
            // Sent without awaiting, so the remoting notification does not wait for the write.
            this.SendCommand(CommonCommandSet.SetTouchLedOn);
            // 兼容EC2以下的版本，在此通知远程服务打开灯光
            NotifyRemoting();
        }

        public void TurnOffTouchLight()
        {
            this.SendCommand(CommonCommandSet.SetTouchLedOff);
        }

        /// <summary>
        /// Every exception from reaching the remoting guardian is swallowed, so an unavailable
        /// guardian does not stop registration.
        /// </summary>
        private void NotifyRemoting()
        {
            try
            {
                RemotingGuardianServer
                    .GetObject<RemotingNotifyGuardian>()
                    .Notify();
            }
            catch (System.Runtime.Remoting.RemotingException)
            {
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }

    /// <summary>
    /// Debounce record: the id of the last executed key and whether it may run again.
    /// </summary>
    internal struct KeyPressedState
    {
        public int LastKeyPressed { get; set; }

        public bool CanExecute { get; set; }

        public KeyPressedState(int lastKeyPressed, bool canExecute)
        {
            LastKeyPressed = lastKeyPressed;
            CanExecute = canExecute;
        }
    }
}
