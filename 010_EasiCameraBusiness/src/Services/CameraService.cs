/*
 * Keeps one CameraController per Velsatec camera type in a dictionary that CreateCameraController
 * fills and ClearCameraController empties, and tracks which controller is current. SwitchCamera
 * changes the main preview camera held by DeviceViewModel and stores the old and new camera names
 * in the app config. It then sets the start resolution, picks the controller, and raises
 * BeforeCameraSwitched before any change and CameraSwitched after it. ChangeCameraUsageMode
 * enables the controller for the open camera and passes it the mode, and changes to
 * CaptureParameter are forwarded as CaptureParametersChanged. DeviceViewModel must be set first:
 * SwitchCamera, SwitchResolution and the capture forwarding do nothing without it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Sytazo.IO;
using Sytazo.Paint.Framework;
using EasiCamera.Helpers;

namespace EasiCamera.Business.Services
{
    /// <summary>
    /// 相机服务
    /// </summary>
    public class CameraService : IDeviceService, ICameraService, IVelsatecCamController, INotifyPropertyChanged
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so the PropertyChanged subscription
        /// made there covers its whole lifetime.
        /// </summary>
        private readonly CaptureParameters _captureParameter;

        /// <summary>
        /// 不同类型的摄像头都对应有相机控制器
        /// </summary>
        private readonly Dictionary<VelsatecCameraType, CameraController> _velsatecCameraControllers =
            new Dictionary<VelsatecCameraType, CameraController>();

        /// <summary>
        /// 当前相机控制器
        /// </summary>
        public CameraController CurrentCameraController { get; set; } = InvalidCameraController.EmptyCameraController;

        /// <summary>
        /// Backing field for IsLedOn. The setter compares against it so PropertyChanged fires only
        /// on an actual change.
        /// </summary>
        private bool _isLedOn;

        /// <summary>
        /// Both version fields start as empty strings, so the blank check in TouchKeyVersion stays
        /// false until both versions have been set.
        /// </summary>
        private string _mcuVersion = string.Empty;

        private string _touchKeyVersion = string.Empty;

        public CameraService()
        {
            _captureParameter = new CaptureParameters();
            PictureFrameParatmeters = new PictureFrameParameters();
            // Any property change on the capture parameters is forwarded through
            // ChangeCaptureParameter as CaptureParametersChanged.
            _captureParameter.PropertyChanged += CaptureParameter_PropertyChanged;
        }

        /// <summary>
        /// 相机捕获参数
        /// </summary>
        public CaptureParameters CaptureParameter => _captureParameter;

        /// <summary>
        /// Created in the constructor. SwitchCamera resets its UserUsageMode and
        /// ChangeCameraUsageMode sets it.
        /// </summary>
        public PictureFrameParameters PictureFrameParatmeters { get; }

        /// <summary>
        /// 切换使用的摄像头
        /// </summary>
        /// <param name="camera">摄像头信息</param>
        public void SwitchCamera(CameraInfo camera)
        {
            // Nothing happens when DeviceViewModel is unset or the requested camera is already the
            // preview camera. A null camera is allowed and clears the preview camera.
            if (DeviceViewModel != null && DeviceViewModel.MainPreViewElement.Camera != camera)
            {
                // Raised before any state changes, so handlers still see the old camera and its
                // parameters.
                InvokeEventHandler(BeforeCameraSwitched, this, System.EventArgs.Empty);
                // The outgoing camera instance resets its parameters before the preview is pointed
                // at the new camera.
                DeviceViewModel.MainPreViewElement.CameraInstance?.ResetCameraParameters();
                // The new camera always starts in NoMode usage mode, so it never inherits Document
                // mode from the previous camera.
                PictureFrameParatmeters.UserUsageMode = UsageMode.NoMode;
                var oldCamera = DeviceViewModel.MainPreViewElement.Camera;
                // A null side keeps the stored name. For example, switching from camera A to null
                // sets OldCamera to A's name and leaves LastCamera as it was.
                EC.AppConfig.ConfigData.OldCamera = oldCamera == null ? EC.AppConfig.ConfigData.OldCamera : oldCamera.Name;
                EC.AppConfig.ConfigData.LastCamera = camera == null ? EC.AppConfig.ConfigData.LastCamera : camera.Name;
                DeviceViewModel.MainPreViewElement.Camera = camera;
                if (camera != null)
                {
                    // The start resolution is written to both the preview and the camera info. The
                    // cast requires a GeneralCameraInfo and throws InvalidCastException for any
                    // other CameraInfo type.
                    DeviceViewModel.MainPreViewElement.Resolution = CameraHelper.GetCurrentInitResolution(camera);
                    ((GeneralCameraInfo)camera).CurrentResolution = DeviceViewModel.MainPreViewElement.Resolution;
                }

                // Runs before CameraSwitched is raised, so its handlers already see the controller
                // for the new camera.
                SwitchCameraController(camera);

                InvokeEventHandler(CameraSwitched, this, new ValueChangeEventArgs<CameraInfo>(oldCamera, camera));

                if (camera != null)
                {
                    // Both reports use the literal ids that EventIds defines as
                    // SettingSwitchCamera and AdjustDefaultResolution. The second report sends the
                    // resolution's string form.
                    EC.EventReporter.ReportEvent("setting_switchCamera", camera.Name ?? string.Empty);
                    EC.EventReporter.ReportEvent("adj_defaultResolution",
                        $"{DeviceViewModel.MainPreViewElement.Resolution}");
                    // Goes through the controller chosen just above. CreateCameraController gives
                    // the SC03C controller the HidComponent that this command uses.
                    if (camera.IsSpecificVelsatecCamera(VelsatecCameraType.SC03C))
                    {
                        // 发送心跳响应指令给SC03C
                        CurrentCameraController.HidComponent.SendCommand(CommonCommandSet.HeartbeatResponse);
                    }
                }
            }
        }

        /// <summary>
        /// 切换摄像头输出分辨率
        /// </summary>
        /// <param name="resolution"></param>
        public void SwitchResolution(CamResolution resolution)
        {
            // No-op without DeviceViewModel or when the new resolution Equals the current one.
            // ResolutionSwitched therefore fires only for a real change, and it carries both the
            // old and the new value.
            if (DeviceViewModel != null)
            {
                if (!DeviceViewModel.MainPreViewElement.Resolution.Equals(resolution))
                {
                    var oldResolution = DeviceViewModel.MainPreViewElement.Resolution;
                    DeviceViewModel.MainPreViewElement.Resolution = resolution;
                    InvokeEventHandler(ResolutionSwitched, this,
                        new ValueChangeEventArgs<CamResolution>(oldResolution, resolution));
                }
            }
        }

        /// <summary>
        /// The current controller is always disabled first. A null camera selects the empty
        /// controller. Cameras that are not Velsatec fall back to the Unknown entry. When no
        /// controller is registered for the type, CurrentCameraController keeps its previous, now
        /// disabled, controller.
        /// </summary>
        public void SwitchCameraController(CameraInfo cameraInfo)
        {
            CurrentCameraController?.ControllerDisable();
            if (cameraInfo == null)
            {
                Log.Info("Switch camera controller to EmptyCameraController.");
                CurrentCameraController = InvalidCameraController.EmptyCameraController;
                return;
            }

            if (!cameraInfo.IsVelsatecCamera(out var velsatecCameraType))
            {
                velsatecCameraType = VelsatecCameraType.None;
            }

            if (_velsatecCameraControllers.ContainsKey(velsatecCameraType))
            {
                CurrentCameraController = _velsatecCameraControllers[velsatecCameraType];
            }
            else
            {
                Log.Info($"Can not find {velsatecCameraType} controller when switch controller");
            }
        }

        /// <summary>
        /// 关闭所有摄像头补光灯指示灯和触控按键背光灯。会在重新打开应用后根据摄像头型号重新放开
        /// </summary>
        public void TurnOffLights()
        {
            // Walks every registered controller, not only the current one. The null-conditional
            // calls skip controllers without a HidComponent, which in CreateCameraController means
            // all types except SC03, SC03C and SC07.
            foreach (var controller in _velsatecCameraControllers)
            {
                controller.Value?.HidComponent?.TurnOffTouchLight();
            }
        }

        /// <summary>
        /// Called from the capture parameter PropertyChanged handler; the event is dropped while
        /// DeviceViewModel is null.
        /// </summary>
        private void ChangeCaptureParameter()
        {
            if (DeviceViewModel != null)
            {
                InvokeEventHandler(CaptureParametersChanged, this, new System.EventArgs());
            }
        }

        /// <summary>
        /// 设置当前摄像头控制器UsageMode
        /// </summary>
        /// <param name="mode"></param>
        public void ChangeCameraUsageMode(UsageMode mode)
        {
            // Only a repeated Document request returns early. Repeating any other mode, such as
            // NoMode after NoMode, enables the controller and switches it again.
            if (PictureFrameParatmeters.UserUsageMode == UsageMode.Document
                && mode == UsageMode.Document)
            {
                return;
            }

            // Unlike SwitchCamera, this reads DeviceViewModel without a null check, so it must be
            // set. The camera instance passed to the controller is taken through EC.CameraApi.
            var openingCamera = DeviceViewModel.MainPreViewElement.Camera;
            var mainPreView = EC.CameraApi.DeviceViewModel.MainPreViewElement;
            // The mode is stored before the controller lookup, so it stays changed even when no
            // controller is found and the method returns below.
            PictureFrameParatmeters.UserUsageMode = mode;
            CameraController controller;
            // Cameras that are not Velsatec and Velsatec cameras of type None both use the
            // None controller.
            if (openingCamera.IsVelsatecCamera(out var type) && type != VelsatecCameraType.None)
            {
                // TryGetValue leaves controller null on a miss, which the check below handles.
                _velsatecCameraControllers.TryGetValue(type, out controller);
            }
            else
            {
                _velsatecCameraControllers.TryGetValue(VelsatecCameraType.None, out controller);
            }

            if (controller == null)
            {
                Log.Info($"Can not find {type} controller when ChangeCameraUsageMode");
                return;
            }

            // The controller is enabled with the preview's camera instance before it is told the
            // mode.
            controller.ControllerEnable(mainPreView.CameraInstance);
            controller.SwitchToSpecificUsageMode(mode);
        }

        /// <summary>
        /// 创建控制器
        /// </summary>
        /// <param name="cameraInfo">摄像头信息.</param>
        public void CreateCameraController(CameraInfo cameraInfo)
        {
            // Cameras that are not Velsatec are stored under the None key, the same key
            // SwitchCameraController and ChangeCameraUsageMode use for them.
            if (!cameraInfo.IsVelsatecCamera(out var velsatecCameraType))
            {
                velsatecCameraType = VelsatecCameraType.None;
            }

            // Each case assigns through the indexer, which replaces any controller already stored
            // for that type. A type with no case stores nothing.
            switch (velsatecCameraType)
            {
                case VelsatecCameraType.None:
                    _velsatecCameraControllers[velsatecCameraType] = new OtherCameraController(cameraInfo);
                    break;
                case VelsatecCameraType.SC01:
                    _velsatecCameraControllers[velsatecCameraType] = new Sc01CameraController(cameraInfo);
                    break;
                case VelsatecCameraType.SC02:
                    _velsatecCameraControllers[velsatecCameraType] = new Sc02CameraController(cameraInfo);
                    break;
                case VelsatecCameraType.SC03:
                    {
                        var controller = new Sc03CameraController(cameraInfo);
                        // Only the SC03, SC03C and SC07 controllers get a CommonHidComponent, and
                        // each one calls Regist after the component is attached.
                        controller.HidComponent = new CommonHidComponent(0x1FF7, 0x0F16);
                        _velsatecCameraControllers[velsatecCameraType] = controller;
                        controller.HidComponent.Regist();
                        break;
                    }

                case VelsatecCameraType.SC03C:
                    {
                        var controller = new Sc03CCameraController(cameraInfo);
                        controller.HidComponent = new CommonHidComponent(0x1FF7, 0x0F05);
                        _velsatecCameraControllers[velsatecCameraType] = controller;
                        controller.HidComponent.Regist();
                        break;
                    }

                case VelsatecCameraType.SC05:
                    _velsatecCameraControllers[velsatecCameraType] = new Sc05CameraController(cameraInfo);
                    break;
                case VelsatecCameraType.SC07:
                    {
                        var controller = new Sc07CameraController(cameraInfo);
                        // Here the controller is stored before its HidComponent is attached,
                        // unlike SC03 and SC03C. Both steps still happen before Regist.
                        _velsatecCameraControllers[velsatecCameraType] = controller;
                        controller.HidComponent = new CommonHidComponent(0x1FF7, 0x0F18);
                        controller.HidComponent.Regist();
                        break;
                    }

                case VelsatecCameraType.F2Camera:
                    _velsatecCameraControllers[velsatecCameraType] = new F2CameraController(cameraInfo);
                    break;
                case VelsatecCameraType.F3Camera:
                    _velsatecCameraControllers[velsatecCameraType] = new F3CameraController(cameraInfo);
                    break;
            }
        }

        /// <summary>
        /// 删除控制器
        /// </summary>
        /// <param name="cameraInfo">摄像头信息.</param>
        public void ClearCameraController(CameraInfo cameraInfo)
        {
            // Uses the same None fallback as CreateCameraController. Clearing any non-Velsatec
            // camera therefore removes the shared None controller, whichever camera created it.
            if (!cameraInfo.IsVelsatecCamera(out var velsatecCameraType))
            {
                velsatecCameraType = VelsatecCameraType.None;
            }

            if (_velsatecCameraControllers.ContainsKey(velsatecCameraType))
            {
                // The HID component is released before the entry is removed. Controllers without
                // one are removed with no release call.
                _velsatecCameraControllers[velsatecCameraType].HidComponent?.Release();
                _velsatecCameraControllers[velsatecCameraType] = null;
                _velsatecCameraControllers.Remove(velsatecCameraType);
            }
        }

        /// <summary>
        /// All four events are raised synchronously on the calling thread through
        /// InvokeEventHandler.
        /// </summary>
        public event EventHandler BeforeCameraSwitched;
        public event EventHandler<ValueChangeEventArgs<CameraInfo>> CameraSwitched;
        public event EventHandler<ValueChangeEventArgs<CamResolution>> ResolutionSwitched;
        public event EventHandler CaptureParametersChanged;

        public IGlobalDeviceViewModel DeviceViewModel { get; set; }

        /// <summary>
        /// The delegate arrives as a parameter value, so the null check and the call act on one
        /// snapshot of the handler list.
        /// </summary>
        protected void InvokeEventHandler<T>(EventHandler<T> handler, object sender, T args)
        {
            if (handler != null)
                handler(sender, args);
        }

        protected void InvokeEventHandler(EventHandler handler, object sender, System.EventArgs args)
        {
            if (handler != null)
                handler(sender, args);
        }

        private void CaptureParameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ChangeCaptureParameter();
        }

        /// <summary>
        /// 摄像头补光灯是否点亮
        /// </summary>
        public bool IsLedOn
        {
            get => _isLedOn;
            set
            {
                // PropertyChanged fires only when the new value differs from the stored one.
                if (value != _isLedOn)
                {
                    _isLedOn = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsLedOn)));
                }
            }
        }

        /// <summary>
        /// 补光等级
        /// </summary>
        public int LedLevel { get; set; }

        /// <summary>
        /// 摄像头MCU固件版本
        /// </summary>
        public string McuVersion
        {
            get => _mcuVersion;
            set
            {
                // Strings are compared by value, so assigning equal text raises nothing.
                if (value != _mcuVersion)
                {
                    _mcuVersion = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(McuVersion)));
                }
            }
        }

        /// <summary>
        /// 摄像头TouchKey固件版本
        /// </summary>
        public string TouchKeyVersion
        {
            get => _touchKeyVersion;
            private set
            {
                if (value != _touchKeyVersion)
                {
                    _touchKeyVersion = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TouchKeyVersion)));
                    // The two versions are logged together only when TouchKeyVersion changes and
                    // both are non-blank. A later change to McuVersion alone logs nothing.
                    if (!string.IsNullOrWhiteSpace(_mcuVersion) && !string.IsNullOrWhiteSpace(_touchKeyVersion))
                    {
                        Log.Info($"MCU:{_mcuVersion}-{_touchKeyVersion}");
                    }
                }
            }
        }


        public bool CanCaptureImage
        {
            get
            {
                // True only while the current slide is the camera slide, no image enhancement is
                // running and no contrast view session exists.
                return EC.BoardApi.CurrentSlide.Equals(EC.BoardApi.Board.GetCameraSlide())
                       && !EC.ImageEnhanceService.IsEnhanceRunning
                       && EC.ContrastViewService.CurrentSession == null;
            }
        }

        /// <summary>
        /// Raised only for IsLedOn, McuVersion and TouchKeyVersion; LedLevel and the other
        /// properties do not notify.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
