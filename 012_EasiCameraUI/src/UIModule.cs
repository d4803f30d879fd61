/*
 * Sets up the UI when the module initializes: device view model and capture controller, container
 * view models, picture-operation controllers, the shown MainWindow, board settings and gestures.
 * USB arrivals refresh the device list and arm a 600 ms one-shot timer; its tick refreshes again
 * and may pick another camera if the displayed one vanished while slide 0 is shown. Channel
 * messages insert received pictures as slides and reply with a success flag. EasiNote status
 * changes either minimize the window or show a notice. The Wi-Fi check with UDP discovery and
 * GarvitiaSdk.InitGarvitiaSdk run as thread-pool tasks.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Sytazo.Composition;
using Sytazo.Diagnostics.Annotations;
using Sytazo.IO;
using Sytazo.Paint;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Images;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Localization;
using Sytazo.Windows.Notifications;
using Sytazo.Windows.Threading;
using Sytazo.Windows.UsbDevice;
using EasiCamera.Business;
using EasiCamera.Communication;
using EasiCamera.Control;
using EasiCamera.Helpers;
using EasiCamera.Model_;
using EasiCamera.Server.Protocol;
using EasiCamera.Server.Protocol.Messages;
using EasiCamera.Util;

namespace EasiCamera.UI
{
    [Module]
    public class UIModule : IModule
    {
        /// <summary>
        /// One-shot debounce timer. A USB arrival starts it only when it is idle, and the tick
        /// stops it first, so several arrivals within 600 ms lead to a single tick 600 ms after the
        /// first.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer _updateTimer = new System.Windows.Threading.DispatcherTimer();

        public void Initialize()
        {
            // 启动时自动刷新
            EC.CameraApi.DeviceViewModel = new GlobalDeviceViewModel();
            // The main preview drives this capture element, which the camera slide shows.
            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance = new VideoCaptureController(new CameraPreviewer());

            // 上传FTP的viewModel实例化
            Container.Current.Set(new FtpUploadViewModel());

            MainWindow mainWindow = new MainWindow();

            // 工具栏
            var toolBarViewModel = new DisplayToolBarItemViewModel();
            Container.Current.Set(toolBarViewModel);
            // Toolbar items are gathered from the assembly that defines MenuDisplayToolBarItem.
            toolBarViewModel.AllUiItems = UiItemExtension.InitDisplayToolBarUiItems(typeof(MenuDisplayToolBarItem).Assembly);

            // 比较视图的图片操作策略
            PictureOperateController.RegistController(PictureOperateController.ContrastViewServiceControllerTag,
                ContrastViewPictureOperateController.Instance);

            // SC07的图片操作策略
            PictureOperateController.RegistController(PictureOperateController.Sc07ControllerTag,
                Sc07PictureOperateController.Instance);

            var winHelper = new WindowInteropHelper(mainWindow);
            // The Win32 handle is created before Show. RegisterDeviceChangeEvent later hooks
            // device-change notifications on this same window.
            winHelper.EnsureHandle();
            mainWindow.Show();
            Log.Info("mainwindow show method called");

            FlexibleImage.SetRenderingMode(EC.BoardApi.Board, BitmapRenderingMode.HighQuality);
            // Sets high-quality bitmap rendering on the board, and 268 by 150 as the out-of-tree
            // image size.
            FlexibleImage.SetOutOfTreeSize(EC.BoardApi.Board, new Size(268, 150));

            _updateTimer.Interval = TimeSpan.FromMilliseconds(600);
            // The tick handler is attached once. The timer only runs after
            // UsbDeviceUpdated_DeviceUpdated starts it.
            _updateTimer.Tick += UpdateTimer_Tick;

            RegisterDeviceChangeEvent(mainWindow);

            // EC.UiService is set only after the window is shown. Communication_MessageReceived
            // reaches the sidebar through it.
            EC.UiService = mainWindow;


            // 启用可以独立移动后的选中框
            SlideLocation.SwitchToIndependentLocation(EC.BoardApi.Board);

            // 添加自定义的手势
            GestureModeController.AddCustomMode(new NormalGestureMode(EC.BoardApi.Board));
            GestureModeController.AddCustomMode(new OpticalZoomGestureMode(EC.BoardApi.Board));

            // 智能笔；只有再画墨迹状态下才响应
            EC.BoardApi.Board.GetSettings<SmartPenSettings>().OnCanWrite = mode => !PenModeProvider.IsPenMode(mode);

            SlideOperationManager.SwitchSlideOperation(SlideOperationType.Normal);

            // 会议助手接收图片
            EC.Communication.MessageReceived += Communication_MessageReceived;

            // EasiNote开启收起
            EC.Communication.EasiNoteStatusNotify += Communication_EasiNoteStatusNotify;

            // UDP replies go as strings to WirelessCameraService.OnFindWirelessCamera.
            var udpCommunication = new UdpCommunication(str => { EC.WirelessCameraService.OnFindWirelessCamera(str); });
            // On closing, the UDP clients are disposed and the camera lights are turned off.
            mainWindow.Closing += (sender, args) =>
            {
                udpCommunication.DisposeClients();
                EC.CameraApi.TurnOffLights();
            };
            // Runs off the UI thread. The Wi-Fi result is logged, and FindDevice starts discovery
            // only after that attempt completes, whatever result it returned.
            Task.Run(async () =>
            {
                Log.Info("wifi连接结果：" +
                         await WlanUtil.CheckAndConnectWifi(WlanUtil.DefaultWifiName,
                             System.IO.Path.Combine(EC.Path.ApplicationDataFolder, "wifi.xml")));
                udpCommunication.FindDevice();
            });
            Task.Run(GarvitiaSdk.InitGarvitiaSdk);
        }

        /// <summary>
        /// Both branches are queued to the UI dispatcher with BeginInvoke. A running EasiNote
        /// minimizes the window 200 ms later. Otherwise a localized error notice with an OK button
        /// is shown.
        /// </summary>
        private void Communication_EasiNoteStatusNotify(object sender, EasiNoteStatusEventArgs e)
        {
            if (e.IsRunning)
            {
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    DispatcherTask.Start(200, () => { ECCommands.ExecuteCommand(ECCommands.Minimize); });
                });
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(
                    () =>
                    {
                        EC.CameraNotification.ShowNotificationAsync(Lang.Get("Lang.Error.EasiNoteNotRunning"),
                            Lang.Get("Lang.NotiCaption"), true, MessageCommand.Ok);
                    });
            }
        }

        /// <summary>
        /// Acts only on InsertPicturesMessage, and only when every listed path exists; otherwise no
        /// reply is sent. An empty list passes All, so it replies true and reports a count of 0.
        /// Copying and optimizing happen on the calling thread, while slide insertion is queued, so
        /// State true may be sent before the slides appear. A failure on any file stops the loop
        /// and replies false, but insertions for earlier files stay queued.
        /// </summary>
        private void Communication_MessageReceived(object sender, ChannelMessageReceivedEventArgs e)
        {
            if (e.Message is InsertPicturesMessage insertPicturesMessage)
            {
                if (insertPicturesMessage.FilePaths.All(System.IO.File.Exists))
                {
                    var result = true;
                    try
                    {
                        insertPicturesMessage.FilePaths.ForEach(x =>
                        {
                            EC.ImageApi.CopyImage(x);
                            // Writes an optimized copy into the temp folder with the arguments
                            // 4000 and 2900. The slide then uses both the original and the
                            // optimized path.
                            var compressPath = x.Optimization(EC.Path.TempFolder, 4000, 2900);
                            Application.Current.Dispatcher.BeginInvoke(() =>
                            {
                                EC.BoardApi.CurrentSidebarStatus = SidebarStatus.Normal;
                                EC.UiService.SideBarManager.ShowSideBar();
                                SlideHelper.InsertPictureSlide(new ImageModel(x, compressPath, ImageOriginalSource.Import), false);
                            });
                        });
                        EC.EventReporter.ReportEvent("VelsatecLink_ImageCountOfUpload", insertPicturesMessage.FilePaths.Count.ToString());
                    }
                    catch (Exception exception)
                    {
                        Log.Warn("Insert velsatec link pictures error.", exception);
                        result = false;
                    }
                    
                    e.Session.TrySend(new ResponseInsertPicturesMessage {State = result});
                }
            }
        }

        private void RegisterDeviceChangeEvent([NotNull] Window window)
        {
            // Requires the window to have a handle, which Initialize ensures before calling this.
            DeviceServiceManager.UsbDeviceUpdated.AddDeviceChangedHook(window);
            DeviceServiceManager.UsbDeviceUpdated.DeviceUpdated += UsbDeviceUpdated_DeviceUpdated;
        }

        private void UsbDeviceUpdated_DeviceUpdated(object sender, DeviceUpdatedEventArgs e)
        {
            // Only arrivals are handled. Other update types neither refresh the list nor arm the
            // timer.
            if (e.UsbDeviceUpdatedType == DeviceUpdatedType.DeviceArrival)
            {
                EC.CameraApi.DeviceViewModel.UpdateDeviceList();

                // 处理未知原因引起意外断开的摄像机。条件：断开的不是无线摄像头且断开之前显示的不是无线摄像头且当前主预览视频不是此次断开的
                if (!EC.CameraApi.DeviceViewModel.IsCurrentWirelessCamera &&
                    !EC.CameraApi.DeviceViewModel.Cameras.Contains(EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera))
                {
                    Log.Info($"--------Camera device lost. {EC.CameraApi.DeviceViewModel.MainPreViewElement?.Camera}");
                    // Uses the same condition that UpdateTimer_Tick checks again after the delay.
                    EC.CameraApi.SwitchCamera(null);
                }

                if (!_updateTimer.IsEnabled)
                {
                    // Reached only when the timer is idle, so a pending tick is never postponed by
                    // later arrivals.
                    _updateTimer.Stop();
                    _updateTimer.Start();
                }
            }
        }


        private void UpdateTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each start give exactly one tick. A change flagged as coming
            // from Sc08 is consumed here: the flag is reset and nothing else happens.
            _updateTimer.Stop();
            if (EC.CameraApi.DeviceViewModel.IsSc08DeviceChanged)
            {
                // 此次设备的变化是由Sc08的启动/结束产生的
                EC.CameraApi.DeviceViewModel.IsSc08DeviceChanged = false;
                return;
            }

            EC.CameraApi.DeviceViewModel.UpdateDeviceList();
            if (!EC.CameraApi.DeviceViewModel.IsCurrentWirelessCamera)
            {
                // 先前显示的不是无线摄像头(为普通摄像头)
                if (EC.BoardApi.CurrentFunctionModule == FunctionModule.MainWindow ||
                    EC.BoardApi.CurrentFunctionModule == FunctionModule.DeepFreeze)
                {
                    // Switching happens only for a non-wireless view in the MainWindow or
                    // DeepFreeze module, when the main camera is gone and slide 0 is current.
                    if (!EC.CameraApi.DeviceViewModel.Cameras
                            .Contains(EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera) &&
                        EC.BoardApi.Board.CurrentSlideIndex == 0)
                    {
                        // 当设备改变，产生断开的设备为当前显示，且当前为展台界面，需要切换到合适设备
                        EC.CameraApi.DeviceViewModel.SwitchToProperCamera();
                    }
                }
            }
        }
    }
}
