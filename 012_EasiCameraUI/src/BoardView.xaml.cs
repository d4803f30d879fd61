/*
 * Code-behind for the board that shows the camera. The constructor builds the camera, contrast and
 * blank slides on CurrentBoard and hands the board to the board service. Loaded attaches four
 * camera and board handlers and schedules FirstInit; Unloaded detaches those four again. Camera
 * switches, resolution switches and capture-parameter changes all go through StartCam, which
 * restarts the preview at the closest supported size. The _firstInit flag links these paths: the
 * camera slide's rotation is reset and the camera's own orientation reapplied only on the first
 * viewport-resetting start after a camera switch.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.IO;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Threading;
using EasiCamera.Business;
using EasiCamera.Control.Elements_;
using EasiCamera.Helpers;
using EasiCamera.Util;
using Microsoft.Win32;

namespace EasiCamera.UI
{
    public partial class BoardView
    {
        /// <summary>
        /// Alias for the DrawBoard element. The constructor also assigns it to the board service,
        /// so EC.BoardApi.Board refers to this same board.
        /// </summary>
        public Board CurrentBoard => DrawBoard;
        /// <summary>
        /// Starts true and is set true again by CameraApi_CameraSwitched. While it is true, a
        /// StartCam call with resetViewport zeroes the camera slide's angle and applies the
        /// camera's orientation. The switch handlers and FirstInit clear it.
        /// </summary>
        private bool _firstInit = true;

        public BoardView()
        {
            InitializeComponent();

            // The designer only needs the XAML, so returning here keeps EC service calls and event
            // hooks out of design mode.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            Loaded += BoardView_Loaded;
            Unloaded += BoardView_Unloaded;
            // The cast requires EC.BoardApi to be an EasiCameraBoardService; any other type throws
            // InvalidCastException here.
            var boardService = (EasiCameraBoardService) EC.BoardApi;
            boardService.Board = CurrentBoard;
            var inkBoardSettings = CurrentBoard.GetSettings<InkBoardSettings>();
            inkBoardSettings.InkColor = ReservedValues.InitInkColor;
            // Thickness starts at 3 both in the board settings and in SelectedInkThickness. The
            // ContentScale handler in BoardView_Loaded later derives the board value from
            // SelectedInkThickness.
            inkBoardSettings.InkThickness = 3;
            boardService.SelectedInkThickness = 3;
            var visualBrush = new CameraVisualBrush();

            var slide = new TransformSlide()
            {
                Background = Brushes.Transparent
            };
            CurrentBoard.Insert(slide);
            slide.Add(visualBrush);
            // DeleteAt(0) runs after the camera slide is inserted and filled. The rest of this
            // class treats index 0 as the camera view: Loaded goes to slide 0, and
            // Board_CurrentSlideChanged opens no undo branch there.
            CurrentBoard.DeleteAt(0);
            Slide contrastSlide = SlideHelper.CreateTransformSlide(new ContrastViewControl(), false);
            contrastSlide.Name = "ContrastViewSlide";
            CurrentBoard.Insert(contrastSlide);

            // An empty transparent slide of 1920 by 1080.
            Slide blankSlide = new TransformSlide()
            {
                Height = 1080,
                Width = 1920,
                Background = Brushes.Transparent
            };
            CurrentBoard.Insert(blankSlide);
            // This static SystemEvents subscription is made once per instance here, not in Loaded,
            // and BoardView_Unloaded does not remove it.
            SystemEvents.PowerModeChanged += SystemEventsOnPowerModeChanged;

        }

        /// <summary>
        /// Acts only on resume from sleep on Windows 7 or older, where the preview is stopped and
        /// then replayed. Other power modes and newer systems are ignored. Each null-conditional
        /// step skips the call when no preview element, capture or camera exists.
        /// </summary>
        private void SystemEventsOnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (OsVersion.IsWin7OrLower() && e.Mode == PowerModes.Resume)
            {
                EC.CameraApi.DeviceViewModel.MainPreViewElement?.CameraInstance?.Camera?.Stop();
                EC.CameraApi.DeviceViewModel.MainPreViewElement?.CameraInstance?.Replay();
            }
        }

        /// <summary>
        /// An invalid resolution is ignored entirely. Otherwise the main camera restarts at the new
        /// resolution with the viewport reset. If no camera is selected, the preview is left alone,
        /// but ink on the camera slide is still cleared.
        /// </summary>
        private void CameraApi_ResolutionSwitched(object sender, ValueChangeEventArgs<CamResolution> e)
        {
            if (!e.NewValue.IsValidResolution())
            {
                return;
            }

            var cameraInfo = EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera;
            if (cameraInfo != null)
            {
                StartCam(cameraInfo, e.NewValue, true);
                _firstInit = false;
            }

            //超清设置批注全选
            ECCommands.ClearAllInk.Execute(EC.BoardApi.Board.GetCameraSlide());
        }

        private void CameraApi_CameraSwitched(object sender, ValueChangeEventArgs<CameraInfo> e)
        {
            if (e.NewValue != null)
            {
                // A new camera makes the next viewport-resetting StartCam zero the slide rotation
                // and reapply the camera's orientation.
                _firstInit = true;
                
                CamResolution resolution = CameraHelper.GetCurrentInitResolution(e.NewValue);
                if (!resolution.IsValidResolution())
                {
                    // 如果传进来的相机信息无法获取初始分辨率，就用某个值来设置相机使得保证可以获取初始分辨率，不会影响到已设置分辨率
                    resolution = ReservedValues.InitResolution;
                    // Without an initial resolution, the handler unsubscribes itself around
                    // SwitchCamera so a CameraSwitched raised by that call does not reach it
                    // again. It then resubscribes and requests ReservedValues.InitResolution. The
                    // camera then starts through CameraApi_ResolutionSwitched, which also clears
                    // _firstInit.
                    EC.CameraApi.CameraSwitched -= CameraApi_CameraSwitched;
                    EC.CameraApi.SwitchCamera(e.NewValue);
                    EC.CameraApi.CameraSwitched += CameraApi_CameraSwitched;
                    EC.CameraApi.SwitchResolution(resolution);
                }
                else
                {
                    StartCam(e.NewValue, resolution, true);
                    _firstInit = false;
                }

                // 超清设置批注全选
                ECCommands.ClearAllInk.Execute(EC.BoardApi.Board.GetCameraSlide());
            }
            else
            {
                // 当e.NewValue无参数的时候，表示没有预览分辨率可以切换，需要轮询分辨率，此时默认传进来的参数都不是Valid的。
                EC.CameraApi.DeviceViewModel.Resolutions.Clear();
                // For a null camera, ink is not cleared and no preview is started; capture is only
                // stopped.
                EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance?.Stop();
            }

            // The flag is lowered while IsFCamera changes, so CameraApi_CaptureParametersChanged
            // does not restart the preview for this update, and it is raised again afterwards.
            // IsFCamera is true only for the CamSmall or CamUSB camera types.
            EC.CameraApi.CaptureParameter.NeedUpdateCemraAfterPropertyChanged = false;
            EC.CameraApi.CaptureParameter.IsFCamera =
                EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera.IsSpecificVelsatecCamera(VelsatecCameraType.CamSmall) ||
                EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera.IsSpecificVelsatecCamera(VelsatecCameraType.CamUSB);
            EC.CameraApi.CaptureParameter.NeedUpdateCemraAfterPropertyChanged = true;
            // Undo history is cleared after every camera switch, including a switch to no camera.
            EC.UndoRedo?.ClearMainProvider();
        }

        private void BoardView_Loaded(object sender, RoutedEventArgs e)
        {
            AddLogicalChild(EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance);

            // The navigation to slide 0 happens before CurrentSlideChanged is subscribed, so
            // Board_CurrentSlideChanged does not run for it.
            CurrentBoard.GoTo(0);
            // These four subscriptions are undone in BoardView_Unloaded. The ContentScale
            // value-changed handler added below is not removed there.
            EC.CameraApi.CameraSwitched += CameraApi_CameraSwitched;
            EC.CameraApi.ResolutionSwitched += CameraApi_ResolutionSwitched;
            EC.BoardApi.Board.CurrentSlideChanged += Board_CurrentSlideChanged;
            EC.CameraApi.CaptureParametersChanged += CameraApi_CaptureParametersChanged;
            // The device list is refreshed after 500 ms. When any wireless camera is known, a
            // further 1500 ms passes, so FirstInit runs about 2 s after Loaded in that case and
            // about 0.5 s otherwise.
            DispatcherTask.Start(500, async () =>
            {
                EC.CameraApi.DeviceViewModel.UpdateDeviceList();
                if (EC.CameraApi.DeviceViewModel.WirelessCameras.Any())
                {
                    await Task.Delay(1500); // 等待无线摄像头出流的时间
                }

                FirstInit();
            });

            // The board thickness is SelectedInkThickness divided by ContentScale. For example, 3
            // at scale 1.5 gives 2, and 3 at scale 0.5 gives 6.
            DependencyPropertyDescriptor.FromProperty(
                Board.ContentScaleProperty,
                typeof(Board)).AddValueChanged(EC.BoardApi.Board, (sender1, args) =>
            {
                // 批注尺寸与缩放比成正比
                EC.BoardApi.Board.GetSettings<InkBoardSettings>().InkThickness =
                    EC.BoardApi.SelectedInkThickness / EC.BoardApi.Board.ContentScale;
            });
        }

        /// <summary>
        /// Each slide after index 0 gets its own undo branch, keyed by its index. Any open branch
        /// is ended first, so moving back to slide 0 leaves undo on the main provider with no
        /// branch open.
        /// </summary>
        private void Board_CurrentSlideChanged(object sender, RoutedPropertyChangedEventArgs<Slide> e)
        {
            if (EC.UndoRedo.IsBranchProvider)
            {
                EC.UndoRedo.EndBranch();
            }

            if (EC.BoardApi.CurrentSlideIndex > 0)
            {
                EC.UndoRedo.BeginBranch(EC.BoardApi.CurrentSlideIndex);
            }
        }

        /// <summary>
        /// Restarts the preview with the current camera and resolution, keeping the viewport. This
        /// is skipped while CameraApi_CameraSwitched holds the flag false.
        /// </summary>
        private void CameraApi_CaptureParametersChanged(object sender, System.EventArgs e)
        {
            if (EC.CameraApi.CaptureParameter.NeedUpdateCemraAfterPropertyChanged)
            {
                var preViewElement = EC.CameraApi.DeviceViewModel.MainPreViewElement;
                StartCam(preViewElement.Camera, preViewElement.Resolution, false);
            }
        }

        private void BoardView_Unloaded(object sender, RoutedEventArgs e)
        {
            EC.CameraApi.CameraSwitched -= CameraApi_CameraSwitched;
            EC.CameraApi.ResolutionSwitched -= CameraApi_ResolutionSwitched;
            EC.BoardApi.Board.CurrentSlideChanged -= Board_CurrentSlideChanged;
            EC.CameraApi.CaptureParametersChanged -= CameraApi_CaptureParametersChanged;
        }

        /// <summary>
        /// Returns at once for a null camera or when no capture instance exists. Otherwise it stops
        /// the capture and hides it with opacity 0. Only when CameraHelper finds a fitting
        /// resolution does it start the preview at that size, with the fixed argument 20 and the
        /// negation of FluencyFirst, size the camera element to match, optionally reset the
        /// viewport, and reapply the usage mode. In either case opacity returns to 1 after 500 ms,
        /// so a failed lookup leaves the capture stopped but visible.
        /// </summary>
        private void StartCam(CameraInfo cameraInfo, CamResolution res, bool resetViewport = true)
        {
            if (cameraInfo == null)
            {
                return;
            }

            var cam = EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance;
            if (cam != null)
            {
                cam.Stop();
                cam.Camera.Opacity = 0;
                if (CameraHelper.TryGetFitestResolution(cameraInfo, res, out var newRes))
                {
                    cam.StartPreview(cameraInfo.DevicePath, (int) newRes.Width, (int) newRes.Height,
                        20, !EC.CameraApi.CaptureParameter.FluencyFirst);
                    cam.Camera.Width = (int) newRes.Width;
                    cam.Camera.Height = (int) newRes.Height;
                    if (resetViewport)
                    {
                        var cameraSlide = EC.BoardApi.Board.GetCameraSlide();

                        if (_firstInit)
                        {
                            // Rotating by the negative of the current angle brings the slide back
                            // to 0 before RotateVelsatecCam adds the camera's own turn; without
                            // it, that turn would add to the previous angle.
                            cameraSlide?.Rotate(-cameraSlide.RotateAngle, true);
                            RotateVelsatecCam();
                        }

                        // Runs on every viewport reset, not only on the first start.
                        PictureOperateController.CurrentController.SizeUniform(); // 枚举摄像头后。统一图片大小
                    }

                    EC.CameraApi.ChangeCameraUsageMode(EC.CameraApi.PictureFrameParatmeters.UserUsageMode);
                }

                DispatcherTask.Start(500, () =>
                {
                    if (cam != null)
                    {
                        cam.Camera.Opacity = 1;
                    }
                });
            }
        }

        /// <summary>
        /// 启动设备
        /// </summary>
        private void FirstInit()
        {
            // 解决：无线投屏启动并更改视角缩放，再次启动易视呈，无线摄像头为展台视图，仍有绘制的画面（黑色默认的无线摄像头）的问题
            WirelessCameraInfo wirelessCamera = EC.CameraApi.DeviceViewModel.WirelessCameras.FirstOrDefault(w => w.IsMainCamera);
            WirelessCameraVisualBrush visualBrush =
                EC.BoardApi.CurrentSlide.Elements.OfType<WirelessCameraVisualBrush>().FirstOrDefault();
            // The camera is re-selected unless a main wireless camera exists and the current
            // slide's wireless brush already shows that camera's IP. Only when both IPs match is
            // the current wireless view kept.
            if (wirelessCamera == null || visualBrush?.Camera?.Ip != wirelessCamera?.Ip)
            {
                EC.CameraApi.DeviceViewModel?.SwitchToProperCamera();
            }

            // With no camera selected, _firstInit is cleared, so a later resolution-driven start
            // does not reset the rotation.
            if (EC.CameraApi.DeviceViewModel?.MainPreViewElement.Camera == null)
            {
                _firstInit = false;
            }

            ObservableCollection<GeneralCameraInfo> allCameras = EC.CameraApi.DeviceViewModel?.AllCameras;
            if (allCameras != null && allCameras.Any())
            {
                // 没有主摄像头，我们设置一个主摄像头
                if (!allCameras.Any(c => c.IsMainCamera))
                {
                    if (EC.CameraApi.DeviceViewModel.IsCurrentWirelessCamera)
                    {
                        // First throws if the current slide has no wireless brush, or if no
                        // wireless camera has that IP.
                        var ip = EC.BoardApi.CurrentSlide.Elements.OfType<WirelessCameraVisualBrush>().First().Camera.Ip;
                        EC.CameraApi.DeviceViewModel.SetMainCamera(
                            EC.CameraApi.DeviceViewModel.WirelessCameras.First(w => w.Ip == ip));
                    }
                    else
                    {
                        // 设置那个显示的摄像头为主摄像头
                        EC.CameraApi.DeviceViewModel.SetMainCamera(
                            EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera);
                    }
                }
            }

            // Six seconds later, the heavy-user event is reported with the app version, but only
            // if the preview has produced a snapshot by then.
            DispatcherTask.Start(6000, () =>
            {
                if (EC.CameraApi.DeviceViewModel.MainPreViewElement?.CameraInstance?.CurrentSnap != null)
                {
                    EC.EventReporter.ReportEvent("app_HeavyUser", EC.Info.Version);
                }
            });
        }

        /// <summary>
        /// 易视呈相机旋转后，连接该相机时，自动旋转
        /// </summary>
        private void RotateVelsatecCam()
        {
            // Does nothing without a main camera or a camera slide, and leaves other camera types
            // unrotated. A 90-degree camera gets one counter-clockwise turn and a 270-degree
            // camera one clockwise turn. StartCam zeroes the slide angle before calling this.
            CameraInfo cameraInfo = EC.CameraApi.DeviceViewModel?.MainPreViewElement?.Camera;
            TransformSlide cameraSlide = EC.BoardApi.Board.GetCameraSlide();
            if (cameraInfo != null && cameraSlide != null)
            {
                //90度相机
                if (cameraInfo.IsSpecificVelsatecCamera(VelsatecCameraType.Cam90Orientation))
                {
                    cameraSlide.RotateCounterClockwise();
                }
                //270度相机
                else if (cameraInfo.IsSpecificVelsatecCamera(VelsatecCameraType.Cam270Orientation))
                {
                    cameraSlide.RotateClockwise();
                }
                //180度相机
                else if (cameraInfo.IsSpecificVelsatecCamera(VelsatecCameraType.Cam180Orientation))
                {
                    // The 180 degree type gets two clockwise turns, a half turn.
                    cameraSlide.RotateClockwise();
                    cameraSlide.RotateClockwise();
                }
            }
        }
    }
}
