/*
 * Full-window QR/barcode scanner shown over the camera slide. The constructor forces preview mode
 * if needed, adapts resolution and mirroring for two camera types, and sizes a centred square scan
 * region. It also starts a 100 ms frame timer and hides ink. OnLoaded starts the scan-line
 * animation, focuses, stores the board's module and mode, and subscribes to device, camera and
 * app-type events; Unloaded removes those subscriptions and undoes the resolution and mirror
 * changes. Each tick crops the region from a snapshot and decodes it with ZXing. A hit waits one
 * second, exits, minimises the window and opens the text in the browser. ExitRichScan restores
 * board state, usage mode and ink.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;
using Sytazo.Windows;
using Sytazo.Windows.Media;
using Sytazo.Windows.UsbDevice;
using EasiCamera.Util;
using ZXing;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace EasiCamera.UI
{
    /// <summary>
    /// ScanControl.xaml 的交互逻辑
    /// </summary>
    public partial class ScanControl 
    {
        /// <summary>
        /// Drives frame grabbing; it is stopped on a decode, on exit, and briefly in the catch to
        /// reset its interval.
        /// </summary>
        private readonly DispatcherTimer _snapShotTimer = new DispatcherTimer();

        private readonly BarcodeReader _barcodeReader = new BarcodeReader();

        private readonly Storyboard _storyboard = new Storyboard();

        /// <summary>
        /// _left, _top and _height describe the square scan region in layout units; _height is both
        /// its width and height.
        /// </summary>
        private double _left;

        private double _top;

        private double _height;

        /// <summary>
        /// 旧的分辨率
        /// </summary>
        private CamResolution _oldCamResolution;

        private CameraVisualBrush _cameraVisualBrush;

        /// <summary>
        /// 老的摄像头使用模式
        /// </summary>
        private UsageMode _oldUsageMode;

        public ScanControl()
        {
            InitializeComponent();

            // 扫码需要预览模式
            if (EC.CameraApi.PictureFrameParatmeters.UserUsageMode == UsageMode.OnlyStorage)
            {
                _oldUsageMode = UsageMode.OnlyStorage;
                EC.CameraApi.ChangeCameraUsageMode(UsageMode.PreviewAndStorage);
            }

            HandleFDevice();
            HandleLightButtonStyle();
            HandleLightButtonVisibility();
            LightButton.Command = ECCommands.OpenOrCloseLight;
            RootGrid.Height = Application.Current.MainWindow.ActualHeight;
            RootGrid.Width = Application.Current.MainWindow.ActualWidth;
            // The region is a square of side two-thirds of the window height, centred
            // horizontally. Example: 1600x900 gives left 800-300=500, top 100, side 600.
            _left = RootGrid.Width / 2 - RootGrid.Height / 3;
            _top = RootGrid.Height / 9;
            _height = RootGrid.Height / 3 * 2;
            // The scan column matches the square's side so the on-screen frame lines up with the
            // cropped area.
            ScanColumn.Width = new GridLength(_height);
            _snapShotTimer.Interval = TimeSpan.FromMilliseconds(100);
            _snapShotTimer.Tick += SnapShotTimerOnTick;
            _snapShotTimer.Start();

            // 禁用墨水
            EC.BoardApi.CurrentSlide.Elements.OfType<Ink>().ForEach(x => x.Visibility = Visibility.Hidden );
            Loaded += OnLoaded;
            // Unloaded reverses the constructor and OnLoaded: it restores resolution, drops the
            // three event subscriptions and clears the mirror transform.
            Unloaded += (s, e) =>
            {
                //如果不是合法的分辨率 则不动作
                if (_oldCamResolution.IsValidResolution())
                {
                    ((ICameraService) EC.CameraApi).SwitchResolution(_oldCamResolution);
                }

                DeviceServiceManager.UsbDeviceUpdated.DeviceUpdated -= UsbDeviceUpdatedOnDeviceUpdated;
                ((ICameraService) EC.CameraApi).CameraSwitched -= CameraApiOnCameraSwitched;
                _cameraVisualBrush.LayoutTransform = null;
                EC.AppConfig.AppTypeChanged -= AppConfigOnAppTypeChanged;
            };
        }

        /// <summary>
        /// 扫一扫时，如果是F系列的老设备，去适配分辨率及镜像关系
        /// </summary>
        private void HandleFDevice()
        {
            // The camera brush is looked up on the camera slide so a mirror transform can be
            // applied to it and cleared on unload.
            _cameraVisualBrush = TransformSlideExtension.GetCameraSlide(EC.BoardApi.Board).FindVisualDescendant<CameraVisualBrush>();
            var cameraResolution = new CamResolution { Height = 1080, Width = 1080 };
            var mainPreViewElementresolution = EC.CameraApi.DeviceViewModel.MainPreViewElement.Resolution;
            // Only the F720 and F980 types are adapted, and only when they are not already at
            // 1080x1080; the current resolution is saved first so it can be restored.
            if ((EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera.IsSpecificVelsatecCamera(
                     VelsatecCameraType.CameraPlusF720) ||
                 EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera.IsSpecificVelsatecCamera(
                     VelsatecCameraType.CameraPlusF980)) &&
                !mainPreViewElementresolution.Equals(cameraResolution))
            {
                _oldCamResolution = mainPreViewElementresolution;

                ((ICameraService) EC.CameraApi).SwitchResolution(cameraResolution);

                var scaleTransform = new ScaleTransform();
                // ScaleX = -1 flips the preview horizontally on those cameras.
                scaleTransform.ScaleX = -1;
                _cameraVisualBrush.LayoutTransform = scaleTransform;
            }
        }

        /// <summary>
        /// 单独处理灯的显示隐藏
        /// </summary>
        private void HandleLightButtonVisibility()
        {
            LightButton.Visibility = CameraExtension.IsCameraWithLight()
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// 载入完成事件
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            StartScanLineStory();
            // AutoFocus runs once per load.
            ECCommands.ExecuteCommand(ECCommands.AutoFocus);

            // The module and mode stored here are put back by RestoreFunctionModule and
            // RestoreMode in ExitRichScan.
            EC.BoardApi.StoreFunctionModule(FunctionModule.RichScan);
            EC.BoardApi.StoreMode(Modes.RoamMode);

            DeviceServiceManager.UsbDeviceUpdated.DeviceUpdated += UsbDeviceUpdatedOnDeviceUpdated;
            EC.CameraApi.CameraSwitched += CameraApiOnCameraSwitched;
            EC.AppConfig.AppTypeChanged += AppConfigOnAppTypeChanged;
        }

        /// <summary>
        /// 记录仪模式改变的时候，刷新工具栏状态
        /// </summary>
        private void AppConfigOnAppTypeChanged(object sender, AppTypeChangedArgument appTypeChangedArgument)
        {
            DisplayToolbar.RefreshItemState(false);
        }

        /// <summary>
        /// 摄像头切换事件
        /// </summary>
        private void CameraApiOnCameraSwitched(object sender, ValueChangeEventArgs<CameraInfo> valueChangeEventArgs)
        {
            HandleLightButtonVisibility();
        }

        /// <summary>
        /// 设备改变事件
        /// </summary>
        private void UsbDeviceUpdatedOnDeviceUpdated(object sender, DeviceUpdatedEventArgs e)
        {
            // Only a completed removal matters; arrivals and other updates are ignored.
            if (e.UsbDeviceUpdatedType != DeviceUpdatedType.DeviceRemoveComplete)
            {
                return;
            }

            EC.CameraApi.DeviceViewModel.UpdateDeviceList();
            // The scanner closes itself once the refreshed list has no cameras left.
            if (EC.CameraApi.DeviceViewModel.Cameras.Count == 0)
            {
                ExitRichScan();
            }
        }

        /// <summary>
        /// 处理灯的按钮样式
        /// </summary>
        private void HandleLightButtonStyle()
        {
            var path = LightButton.Content as System.Windows.Shapes.Path;
            if (path != null)
            {
                // The light icon's fill follows the camera service's IsLedOn through
                // LightPoweronConverter; if the button content is not a Path, no binding is made.
                var binding = new Binding("IsLedOn")
                {
                    Source = EC.CameraApi,
                    Converter = new LightPoweronConverter()
                };
                BindingOperations.SetBinding(path, System.Windows.Shapes.Shape.FillProperty, binding);
            }
        }
        
        /// <summary>
        /// 灯能否开启
        /// </summary>
        private bool IsCameraWithLight()
        {
            var ret0 = EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera.IsSpecificVelsatecCamera(VelsatecCameraType
                .CCameraTwo);
            var ret1 = EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera.IsSpecificVelsatecCamera(VelsatecCameraType
                .DCameraTwo);
            var ret2 = EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera.IsSpecificVelsatecCamera(VelsatecCameraType
                .A5Camera);
            var ret3 = EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera.IsSpecificVelsatecCamera(VelsatecCameraType
                .A6Camera);
            return ret0 || ret1 || ret2 || ret3;
        }

        /// <summary>
        /// 扫描线动画
        /// </summary>
        private void StartScanLineStory()
        {
            // The line travels from 0 to the region height minus its own height over 4 s, so its
            // bottom edge stops at the square's bottom; the storyboard repeats forever until
            // stopped.
            var topAnimation = new DoubleAnimation(0, _height - ScanLineImage.ActualHeight,
                new Duration(TimeSpan.FromSeconds(4)));
            Storyboard.SetTarget(topAnimation, ScanLineImage);
            Storyboard.SetTargetProperty(topAnimation,
                new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.Y)"));
            _storyboard.Children.Add(topAnimation);
            _storyboard.RepeatBehavior = RepeatBehavior.Forever;
            _storyboard.Begin();
        }

        /// <summary>
        /// 刷新事件
        /// </summary>
        private async void SnapShotTimerOnTick(object o, System.EventArgs eventArgs)
        {
            // 取摄像头一帧的图像
            var bitmapSource = Snapshot.Take(_left * Dpi.System.FactorX, _top * Dpi.System.FactorX,
                _height * Dpi.System.FactorX, _height * Dpi.System.FactorX);
            try
            {
                Result result;
                using (var bitmap = GetBitmap(bitmapSource))
                {
                    // Decode returns null when no code is found, and the timer simply ticks again
                    // after 100 ms.
                    result = _barcodeReader.Decode(bitmap);
                }
                if (result != null)
                {
                    // The waiting overlay appears and Exit is disabled. The disabled Exit button
                    // is also the flag the catch block checks to tell that a decode already
                    // succeeded.
                    WaitingControl.Visibility = Visibility.Visible;
                    ExitButton.IsEnabled = false;
                    _storyboard.Stop();
                    // The timer is stopped before the await, so no further tick starts a second
                    // decode during the one-second pause.
                    _snapShotTimer.Stop();
                    ScanLineImage.Visibility = Visibility.Hidden;
                    await Task.Delay(1000);
                    ExitRichScan();
                    SystemCommands.MinimizeWindow(Application.Current.MainWindow);
                    Uri uri;
                    // The text opens directly only if it parses as an absolute http or https URI;
                    // any other text, such as plain words or other schemes, goes to a web search
                    // with the text URL-escaped.
                    if (result.Text.ToLower(CultureInfo.InvariantCulture).Contains("http") &&
                        Uri.TryCreate(result.Text, UriKind.Absolute, out uri) &&
                        (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                    {
                        Process.Start(uri.AbsoluteUri);
                    }
                    else
                    {
                        Process.Start("http://www.baidu.com/s?wd=" + Uri.EscapeDataString(result.Text));
                    }
                }
            }
            catch (Exception)
            {
                // A failed frame is skipped; restarting the timer resets its interval and scanning
                // continues, unless a code was already decoded and the scanner closed.
                if (ExitButton.IsEnabled)
                {
                    _snapShotTimer.Stop();
                    _snapShotTimer.Start();
                }
            }
        }

        /// <summary>
        /// 获得位图信息
        /// </summary>
        private Bitmap  GetBitmap(BitmapSource bitmapSource)
        {
            //转换
            var bmp = new Bitmap(bitmapSource.PixelWidth, bitmapSource.PixelHeight, PixelFormat.Format32bppPArgb);
            //锁定内存数据，直接操作
            var data = bmp.LockBits(new Rectangle(System.Drawing.Point.Empty, bmp.Size), ImageLockMode.WriteOnly,
                PixelFormat.Format32bppPArgb);
            //将BitmapSource图片数据拷贝到位图中
            bitmapSource.CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
            //解除锁定数据
            bmp.UnlockBits(data);
            return bmp;
        }

        /// <summary>
        /// 退出扫一扫
        /// </summary>
        private void ExitButton_OnClick(object sender, RoutedEventArgs e)
        {
            ExitRichScan();
        }

        /// <summary>
        /// 退出扫一扫
        /// </summary>
        private void ExitRichScan()
        {
            // The storyboard and timer are stopped first so no tick or animation runs against a
            // control being removed.
            _snapShotTimer.Stop();
            _storyboard?.Stop();
            var uiService = Application.Current.MainWindow as IUiService;
            var theMainGrid = uiService.TheMainGrid;
            // Removes the last child of the main grid, relying on the scan control being the most
            // recently added child.
            theMainGrid.Children.Remove(theMainGrid.Children[(theMainGrid.Children.Count) - 1]);
            EC.BoardApi.RestoreFunctionModule();
            EC.BoardApi.RestoreMode();
            if (_oldUsageMode == UsageMode.OnlyStorage)
            {
                EC.CameraApi.ChangeCameraUsageMode(_oldUsageMode);
            }

            // Re-shows the ink hidden in the constructor, but only on the slide that is current at
            // exit.
            EC.BoardApi.CurrentSlide.Elements.OfType<Ink>().ForEach(x => x.Visibility = Visibility.Visible);
            DisplayToolbar.RefreshItemState();
        }
    }
}
