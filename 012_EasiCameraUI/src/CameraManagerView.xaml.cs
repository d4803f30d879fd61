/*
 * Keeps the camera list box's selection in step with the active camera, the board's slides and
 * wireless projection, and turns user clicks into camera switches. Events from the contrast view,
 * wireless camera service, board and camera API reselect the matching list item after something
 * else changes the camera or slide. The mouse-up handler is the user path: it compares the new
 * selection with _lastIndex, switches cameras, and inserts or deletes projection slides. Each path
 * ends by writing _lastIndex, so the next click is compared against the selection this code last
 * settled on.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sytazo.IO;
using Sytazo.Paint.Framework;
using EasiCamera.Business;
using EasiCamera.Control.Elements_;
using EasiCamera.Server.Protocol;

namespace EasiCamera.UI
{
    /// <summary>
    /// CameraManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class CameraManagerView
    {
        /// <summary>
        /// Selection index as of the last settled state; -1 means nothing was selected. A click
        /// compares against it to tell a re-click from a new choice, and a failed switch restores
        /// it.
        /// </summary>
        private int _lastIndex = -1;

        public CameraManagerView()
        {
            InitializeComponent();
            CameraListBox.ItemsSource = EC.CameraApi.DeviceViewModel.AllCameras;
            // Saves the selection when contrast view starts, so it can be compared or restored
            // later.
            EC.ContrastViewService.ContrastViewStarted += (s, e) =>
            {
                _lastIndex = CameraListBox.SelectedIndex;
            };
            // When contrast view ends, selection goes back to Single, which the click handler
            // requires. The item is then chosen from board state: the wireless camera shown on the
            // current slide, the main preview camera on slide 0, or no selection on any other
            // slide.
            EC.ContrastViewService.ContrastViewStopped += (s, e) =>
            {
                CameraListBox.SelectionMode = SelectionMode.Single;
                if (EC.CameraApi.DeviceViewModel.IsCurrentWirelessCamera)
                {
                    var cameraIp = EC.BoardApi.CurrentSlide.Elements
                        .OfType<WirelessCameraVisualBrush>()
                        ?.FirstOrDefault()
                        ?.Camera.Ip;
                    CameraListBox.SelectedItem = EC.CameraApi.DeviceViewModel.WirelessCameras
                        .FirstOrDefault(w => w.Ip == cameraIp);
                }
                else if (EC.BoardApi.CurrentSlideIndex == 0)
                {
                    CameraListBox.SelectedIndex = EC.CameraApi.DeviceViewModel.AllCameras.IndexOf(
                        EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera
                    );
                }
                else
                {
                    CameraListBox.SelectedIndex = -1;
                }
                // Makes the restored selection the new baseline, so the next click is not read as
                // a re-click of the old one.
                RefreshLastIndex();
            };

            EC.WirelessCameraService.ProjectSucceed += WirelessCameraServiceOnProjectSucceed;
            EC.WirelessCameraService.ProjectStopped += WirelessCameraServiceOnProjectStopped;
            EC.WirelessCameraService.Disconnected += WirelessCameraServiceOnDisconnected;
            EC.BoardApi.RefreshCameraListBoxSelectedItem += BoardApiOnRefreshCameraListBoxSelectedItem;

            EC.BoardApi.CurrentSlideChanged += (sender, args) =>
            {
                if (EC.CameraApi.DeviceViewModel.IsCurrentWirelessCamera &&
                    EC.BoardApi.CurrentFunctionModule != FunctionModule.HandwritingSubtitle)
                {
                    // Leaving a slide while a wireless camera is current clears the camera, except
                    // in the HandwritingSubtitle module.
                    EC.CameraApi.SwitchCamera(null);
                }
            };
            // Runs before the slide switch. EC.BoardApi.CurrentSlide is read here next to
            // args.NewValue, the target slide. The projection brush on it is closed only if the
            // target also holds a wireless brush, its index is not 1, and a wireless camera is
            // current.
            EC.BoardApi.CurrentSlideChanging += (sender, args) =>
            {
                var index = EC.BoardApi.Slides.IndexOf(args.NewValue);
                var isWirelessCameraSlide = args.NewValue.Elements
                    .OfType<WirelessCameraVisualBrush>()
                    .Any();
                if (index != 1 && isWirelessCameraSlide && EC.CameraApi.DeviceViewModel.IsCurrentWirelessCamera)
                {
                    EC.BoardApi.CurrentSlide.Elements
                        .OfType<WirelessCameraVisualBrush>()
                        ?.FirstOrDefault()
                        ?.Close();
                }
            };
            EC.CameraApi.CameraSwitched += (sender, args) =>
            {
                RefreshSelectedItem();
            };
        }

        private void BoardApiOnRefreshCameraListBoxSelectedItem(object sender, System.EventArgs e)
        {
            RefreshSelectedItem();
        }

        /// <summary>
        /// Same matching as the contrast-view handler, with one difference: on a slide other than 0
        /// without a current wireless camera, the selection is left as it is instead of being
        /// cleared.
        /// </summary>
        private void RefreshSelectedItem()
        {
            if (EC.CameraApi.DeviceViewModel.IsCurrentWirelessCamera)
            {
                var cameraIp = EC.BoardApi.CurrentSlide.Elements
                    .OfType<WirelessCameraVisualBrush>()
                    .FirstOrDefault()
                    ?.Camera.Ip;
                CameraListBox.SelectedItem = EC.CameraApi.DeviceViewModel.WirelessCameras
                    .FirstOrDefault(c => c.Ip == cameraIp);
            }
            else if (EC.BoardApi.CurrentSlideIndex == 0)
            {
                // SelectedItem is set by reference, so this only selects something if the main
                // preview camera is one of the list's items.
                CameraListBox.SelectedItem = EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera;
            }

            RefreshLastIndex();
        }

        /// <summary>
        /// 处理离线事件
        /// </summary>
        private void WirelessCameraServiceOnDisconnected(object sender, string ip)
        {
            // All work runs on the application dispatcher, so the list and board are changed there
            // whichever thread raised the event.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                Log.Info("设备" + ip + "已离线");
                var curcamera =
                    EC.CameraApi.DeviceViewModel.WirelessCameras.FirstOrDefault((c) => c.Ip == ip) as
                        WirelessCameraInfo;
                if (curcamera != null)
                {
                    if (curcamera.Ip != "192.168.199.1")
                    {
                        EC.BoardApi.RaiseNotifyMessage("无线展台 '" + curcamera.DisplayName + "' 已离线");
                    }
                    // The camera is removed even when it isn't being shown. The slide cleanup
                    // below runs only if the current slide holds this camera's brush.
                    EC.CameraApi.DeviceViewModel.RemoveWirelessCamera(curcamera);
                    var wirelessCameraVisualBrush = EC.BoardApi.CurrentSlide.Elements
                        .OfType<WirelessCameraVisualBrush>()
                        .FirstOrDefault(v => v.Camera.Ip == curcamera.Ip);
                    if (wirelessCameraVisualBrush != null)
                    {
                        wirelessCameraVisualBrush.Close();
                        EC.BoardApi.DeleteSlide(EC.BoardApi.CurrentSlide);
                        var mainCamera = EC.CameraApi.DeviceViewModel.SwitchToMainCamera();
                        // IndexOf returns -1 when the main camera is not in the list, which leaves
                        // nothing selected.
                        CameraListBox.SelectedIndex = CameraListBox.Items.IndexOf(mainCamera);
                        _lastIndex = CameraListBox.SelectedIndex;
                    }
                }
            });
        }

        public void RefreshLastIndex()
        {
            _lastIndex = CameraListBox.SelectedIndex;
        }

        private void WirelessCameraServiceOnProjectStopped(object sender, string ip)
        {
            // The page showing this projection is deleted before the camera switch.
            var projectionSlide = EC.BoardApi.Slides.FirstOrDefault(s =>
                s.Elements.OfType<WirelessCameraVisualBrush>().Any(b => b.Ip == ip));
            if (projectionSlide != null)
            {
                EC.BoardApi.DeleteSlide(projectionSlide);
            }
            // The IP may no longer be in WirelessCameras, for example when a disconnect has
            // already removed it.
            var curCamera = EC.CameraApi.DeviceViewModel.WirelessCameras.FirstOrDefault(c => c.Ip == ip);
            // If the camera that stopped projecting is the main camera, SwitchToProperCamera picks
            // a replacement from it. Otherwise, or if the camera is already gone, the main camera
            // is used.
            if (curCamera != null && curCamera.IsMainCamera)
            {
                var preCamera = EC.CameraApi.DeviceViewModel.SwitchToProperCamera(curCamera);
                CameraListBox.SelectedItem = preCamera;
            }
            else
            {
                var mainCamera = EC.CameraApi.DeviceViewModel.SwitchToMainCamera();
                CameraListBox.SelectedItem = mainCamera;
            }
            // The baseline is read from the index after setting SelectedItem, so an item not in
            // the list gives -1.
            _lastIndex = CameraListBox.SelectedIndex;
        }

        private void WirelessCameraServiceOnProjectSucceed(object sender, string ip)
        {
            var curCamera = EC.CameraApi.DeviceViewModel.WirelessCameras.FirstOrDefault(x => x.Ip == ip);
            if (curCamera != null)
            {
                CameraListBox.SelectedItem = curCamera;
                // Updating the baseline here means a later click on this camera is treated as a
                // re-click.
                _lastIndex = CameraListBox.SelectedIndex;
            }
        }

        private void CameraListBox_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //比对面板更改事件触发源于用户点击
            if (CameraListBox.SelectionMode != SelectionMode.Single)
            {
                // ContrastViewStopped restores Single mode; until then, clicks do not switch
                // cameras.
                return;
            }
            WirelessCameraInfo wirelessCameraInfo;
            if (CameraListBox.SelectedIndex == _lastIndex)
            {
                //点击同一个无线展台
                if ((CameraListBox.SelectedItem as GeneralCameraInfo)?.IsMainCamera != false)
                {
                    return;
                }
                // If no camera is marked main, nothing changes and the handler returns.
                var cameraInfo =
                    EC.CameraApi.DeviceViewModel.AllCameras.FirstOrDefault(c => c.IsMainCamera);
                if (cameraInfo != null)
                {
                    if (cameraInfo is CameraInfo camera)
                    {
                        CloseCurrentWirelessCamera();
                        EC.BoardApi.GoToSlide(0);
                        EC.CameraApi.SwitchCamera(camera);
                    }
                    else if (cameraInfo is WirelessCameraInfo wirelessCamera)
                    {
                        // A wireless main camera is shown through a projection slide, so the
                        // active camera is cleared first.
                        EC.CameraApi.SwitchCamera(null);
                        if (!TryInsertAndGotoWirelessCameraSlide(wirelessCamera))
                        {
                            //创建失败
                            CameraListBox.SelectedIndex = _lastIndex;
                            return;
                        }
                    }
                    // The main camera is selected explicitly, since the list still shows the
                    // camera that was clicked again.
                    CameraListBox.SelectedIndex = CameraListBox.Items.IndexOf(cameraInfo);
                    _lastIndex = CameraListBox.SelectedIndex;
                }
                return;
            }
            // With no previous selection, every slide holding a wireless brush is closed and
            // deleted. ToList snapshots the matches first, so Slides is not being enumerated while
            // slides are deleted.
            if (_lastIndex == -1)
            {
                //删除所有无线投屏页
                EC.BoardApi.Slides
                    .Where(s => s.Elements.OfType<WirelessCameraVisualBrush>().Any()).ToList()
                    .ForEach(s =>
                    {
                        s.Elements.OfType<WirelessCameraVisualBrush>()
                            .FirstOrDefault()
                            ?.Close();
                        EC.BoardApi.DeleteSlide(s);
                    });
            }
            wirelessCameraInfo = CameraListBox.SelectedItem as WirelessCameraInfo;
            if ( wirelessCameraInfo != null)
            {
                // On failure, the selection goes back to the previous item and _lastIndex is left
                // as it was.
                if (!TryInsertAndGotoWirelessCameraSlide(wirelessCameraInfo))
                {
                    //创建失败
                    CameraListBox.SelectedIndex = _lastIndex;
                    return;
                }
            }
            else if (CameraListBox.SelectedItem is CameraInfo cameraInfo)
            {
                CloseCurrentWirelessCamera();
                EC.BoardApi.GoToSlide(0);
                EC.CameraApi.SwitchCamera(cameraInfo);
            }

            _lastIndex = CameraListBox.SelectedIndex;
        }

        private void CloseCurrentWirelessCamera()
        {
            // Only the first wireless brush on the current slide is considered.
            var preBrush = EC.BoardApi.CurrentSlide.Elements.OfType<WirelessCameraVisualBrush>().FirstOrDefault();
            preBrush?.Close();

            // The current slide is deleted only if a brush with a non-empty camera Ip was found,
            // so a slide with no projection is never deleted.
            if (!string.IsNullOrEmpty(preBrush?.Camera?.Ip))
            {
                EC.BoardApi.DeleteSlide(EC.BoardApi.CurrentSlide);
            }
        }

        private bool TryInsertAndGotoWirelessCameraSlide(WirelessCameraInfo wirelessCameraInfo)
        {
            // Only the WirelessTeacherMode can be projected; for any other mode the selection is
            // put back and the user is told to change the mode.
            if (wirelessCameraInfo.Mode != CameraMode.WirelessTeacherMode)
            {
                CameraListBox.SelectedIndex = _lastIndex;
                NotifyUtil.ShowChangeModeTip();
                return false;
            }

            // The previous projection is closed, and its slide deleted, before the new slide is
            // inserted.
            CloseCurrentWirelessCamera();

            // If the insert reports failure, GoToSlide is skipped. The method still returns true
            // once the mode check has passed.
            if (SlideHelper.TryInsertWirelessCameraSlide(wirelessCameraInfo.Ip, out var slideIndex))
            {
                EC.BoardApi.GoToSlide(slideIndex);
            }

            return true;
        }
    }
}
