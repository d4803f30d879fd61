/*
 * Keeps a multi-select slide list and a camera list in step with the current contrast-view
 * session, which accepts at most four items. SwitchOn re-selects slides already in the session,
 * picks a default item for a new session (the selected slides, the current wireless-camera slide
 * or the USB camera slide) and attaches its handlers. From then on, selecting a slide or camera
 * adds a view item and deselecting one removes it. Service events for removed items, disconnects
 * and re-projection flow back into both selections. Wireless cameras get 1K resolution and 2M
 * bitrate commands with fixed pauses before their picture is inserted at 1920 by 1080. The camera
 * handler is detached whenever code edits the camera selection itself, so those edits don't insert
 * or remove slides again.
 */
#region using

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Images;
using Sytazo.Paint.Inks;
using Sytazo.Windows.Localization;
using Sytazo.Windows.Notifications;
using EasiCamera.Business;
using EasiCamera.Communication;
using EasiCamera.Control.Elements_;
using EasiCamera.Helpers;
using EasiCamera.Util;
using Path = System.IO.Path;

#endregion

namespace EasiCamera.UI
{
    public class ContrastViewModeMonitor : SlideMonitor
    {
        #region constructor
        public ContrastViewModeMonitor(ListBox slideListBox, ListBox cameraListBox)
            : base(slideListBox, cameraListBox)
        {
            // Subscribed here and never in SwitchOff, so status changes reach the monitor whether
            // or not it is switched on.
            EC.ContrastViewService.ViewStatusChanged += ContrastViewService_ViewStatusChanged;
        }
        #endregion

        #region Private Variables
        /// <summary>
        /// Null means the default item has not been chosen for this session; a session's start (the
        /// change from None) resets it to null so the next switch-on chooses again, and it becomes
        /// false once the default slide is deselected.
        /// </summary>
        private bool? _isDefaultSelectedItemExisted;
        /// <summary>
        /// Slide chosen as this session's default item; SlidelistBox_SelectionChanged compares it
        /// by reference to notice when the default is deselected.
        /// </summary>
        private Slide _defaultSelectedItem;
        /// <summary>
        /// Camera slide wrapped as a slide item at construction; AddCameraElementToSlideListBox
        /// replaces it, SwitchOff removes it from the slide list, and its Slide becomes the default
        /// when the USB camera is chosen.
        /// </summary>
        private SlideItem _cacheCameraSlideItem = SlideHelper.CreateSlideItem(EC.BoardApi.Board.GetCameraSlide());
        #endregion

        #region private method

        private void ContrastViewService_ViewStatusChanged(object sender, ValueChangeEventArgs<ContrastViewStatus> e)
        {
            // Both lists are enabled first so that any change away from Normal unlocks them; only
            // the Normal case below locks them again.
            SlidelistBox.IsEnabled = true;
            CameraListBox.IsEnabled = true;
            // A new session starts on the change from None, before the sidebar switches this
            // monitor on, so the switch-on chooses the session's default items again.
            if (e.OldValue == ContrastViewStatus.None)
            {
                _isDefaultSelectedItemExisted = null;
                _defaultSelectedItem = null;
                // On board index 0, or with a wireless camera current, the slide list begins the
                // session with nothing selected.
                if (EC.BoardApi.CurrentSlideIndex == 0 || EC.CameraApi.DeviceViewModel.IsCurrentWirelessCamera)
                {
                    SlidelistBox.SelectedIndex = -1;
                }
            }
            switch (e.NewValue)
            {
                case ContrastViewStatus.Normal:
                    {
                        SlidelistBox.IsEnabled = false;
                        CameraListBox.IsEnabled = false;
                        break;
                    }
            }
        }

        public override void SwitchOn()
        {
            // Multiple mode lets several slides and cameras be chosen;
            // CameraListBox_OnSelectionChanged acts only in this mode.
            SlidelistBox.SelectionMode = SelectionMode.Multiple;
            CameraListBox.SelectionMode = SelectionMode.Multiple;
            // Runs before the slide handler is attached, so re-selecting slides already in the
            // session doesn't add them to the view a second time.
            InitializedCurrentSessionViewItems();
            SlidelistBox.SelectionChanged += SlidelistBox_SelectionChanged;
            // Not awaited, so SwitchOn continues once this reaches its first pause. Camera
            // selections it makes before any pause happen before the camera handler is attached
            // below, so they don't insert or delete slides.
            InitializeDefaultSelectedItemInContrastView();
            // Detaching before attaching keeps a single subscription when SwitchOn runs more than
            // once; the service events below follow the same pattern.
            CameraListBox.SelectionChanged -= CameraListBox_OnSelectionChanged;
            CameraListBox.SelectionChanged += CameraListBox_OnSelectionChanged;

            // 绑定对比视图删除的事件
            EC.WirelessCameraService.ContrastStartProject -= WirelessCameraServiceOnContrastStartProject;
            EC.WirelessCameraService.ContrastStartProject += WirelessCameraServiceOnContrastStartProject;

            EC.WirelessCameraService.ContrastProjectAgain -= WirelessCameraServiceOnContrastProjectAgain;
            EC.WirelessCameraService.ContrastProjectAgain += WirelessCameraServiceOnContrastProjectAgain;

            EC.ContrastViewService.ItemRemoved -= ContrastViewServiceOnItemRemoved;
            EC.ContrastViewService.ItemRemoved += ContrastViewServiceOnItemRemoved;

            EC.WirelessCameraService.Disconnected -= WirelessCameraService_Disconnected;
            EC.WirelessCameraService.Disconnected += WirelessCameraService_Disconnected;
        }

        // 无线摄像头断开连接执行的操作
        private void WirelessCameraService_Disconnected(object sender, string ip)
        {
            // Acts only in the contrast-view module; the item is found by matching the
            // disconnected IP against the first wireless brush on each session slide.
            if (EC.BoardApi.CurrentFunctionModule != FunctionModule.ContrastView)
            {
                return;
            }
            var contrastViewItem =
                    EC.ContrastViewService.CurrentSession.ContrastViewItems.FirstOrDefault(
                        cVT =>
                        {
                            WirelessCameraVisualBrush camera = cVT.SlideContent.Elements.OfType<WirelessCameraVisualBrush>().FirstOrDefault();
                            return camera != null && camera.Ip == ip; // 链接的某一无线摄像头
                        });
            if (contrastViewItem != null)
            {
                // 删除该大画面
                EC.ContrastViewService.RemoveViewItem(contrastViewItem);
            }
        }

        private void ContrastViewServiceOnItemRemoved(object sender, Slide slide)
        {
            // Looks for a selected camera whose picture was on the removed slide: a wireless
            // camera matches by brush IP, and a USB camera matches any slide holding a
            // CameraVisualBrush.
            var multiSelectedItems = CameraListBox.SelectedItems;
            foreach (var f in multiSelectedItems)
            {
                WirelessCameraInfo wirelessCameraInfo = f as WirelessCameraInfo;
                if (wirelessCameraInfo != null)
                {
                    if (!slide.Elements.OfType<WirelessCameraVisualBrush>().Any())
                    {
                        continue;
                    }
                    WirelessCameraVisualBrush visualBrush = slide.Elements.OfType<WirelessCameraVisualBrush>().First();
                    if (visualBrush.Ip != wirelessCameraInfo.Ip) continue;
                    // The brush is closed and its slide deleted here, and the camera is deselected
                    // with the camera handler detached, so that handler's removal branch doesn't
                    // run for it.
                    visualBrush.Close();
                    EC.BoardApi.DeleteSlide(Slide.GetSlide(visualBrush));
                    CameraListBox.SelectionChanged -= CameraListBox_OnSelectionChanged;
                    CameraListBox.SelectedItems.Remove(f);
                    CameraListBox.SelectionChanged += CameraListBox_OnSelectionChanged;
                    // Returning right after the removal means SelectedItems is not enumerated
                    // again after it changed.
                    return;
                }
                var cameraInfo = f as CameraInfo;
                if ((cameraInfo != null) && slide.Elements.OfType<CameraVisualBrush>().Any())
                {
                    CameraListBox.SelectionChanged -= CameraListBox_OnSelectionChanged;
                    CameraListBox.SelectedItems.Remove(f);
                    CameraListBox.SelectionChanged += CameraListBox_OnSelectionChanged;
                    return;
                }
            }

            // No camera matched, so the slide belongs to the slide list; this deselection keeps
            // the slide handler attached, which restores decoding scale and clears the default if
            // it was this slide.
            var tempSlideItem = (SlidelistBox.ItemsSource as ObservableCollection<SlideItem>)?.FirstOrDefault(item => item.Slide == slide);
            if (tempSlideItem != null)
            {
                SlidelistBox.SelectedItems.Remove(tempSlideItem);
            }
        }

        private void CameraListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Detached for the whole handler so its own edits to SelectedItems don't re-enter it;
            // every path reaches the reattach at the end.
            CameraListBox.SelectionChanged -= CameraListBox_OnSelectionChanged;
            if (CameraListBox.SelectionMode == SelectionMode.Multiple)
            {
                foreach (var item in e.AddedItems)
                {
                    // The camera just selected isn't in the session yet, so a count of 4 means it
                    // would be the fifth; it is refused. AddViewItem runs before any pause, so
                    // several cameras added in one event are counted one by one.
                    if (EC.ContrastViewService.CurrentSession.ContrastViewItems.Count >= 4) // 此时当前选择的无线摄像头，还没有插入对比视图
                    {
                        var selectedCameraItem = CameraListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                        if (selectedCameraItem != null)
                        {
                            // Integer offsets place the popup relative to the entry; for a 201 by
                            // 40 entry, (int)201 / 2 gives 100, so the offsets are -100 and 20.
                            PopupHelper.ShowOrHideContentPopup(selectedCameraItem, typeof(TriangleToolTips), new object[] { string.Format(Lang.Get("Lang.ContrastView.CountOverFlow"), Environment.NewLine), TriangleDirction.Right }, true,
                                          -(int)selectedCameraItem.ActualWidth / 2, (int)selectedCameraItem.ActualHeight / 2);
                        }
                        CameraListBox.SelectedItems.Remove(item);
                        continue;
                    }
                    var wirelessCameraInfo = item as WirelessCameraInfo;
                    if (wirelessCameraInfo != null)
                    {
                        // 非wifi摄像头模式，禁止投射
                        if (wirelessCameraInfo.Mode != CameraMode.WirelessTeacherMode)
                        {
                            NotifyUtil.ShowChangeModeTip();
                            CameraListBox.SelectedItems.Remove(item);
                            continue;
                        }
                        // 插入对比视图无线摄像头
                        Application.Current.Dispatcher.Invoke(async () =>
                        {
                            // Invoke returns once the insertion reaches its first pause; the
                            // resolution and bitrate steps finish later on the dispatcher.
                            await InsertContrastWirelessCameraSlide(wirelessCameraInfo.Ip);
                        });
                    }
                    else  // USB摄像头
                    {
                        var cameraInfo = item as CameraInfo;
                        if (cameraInfo != null)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                var tempContrastViewModel = EC.ContrastViewService.ContrastListBox.ItemsSource as
                                    ObservableCollection<ContrastViewItem>;
                                // The camera slide is recognised as the session item whose slide
                                // sits at board index 0.
                                var targetContrastItem = tempContrastViewModel?.FirstOrDefault(cvt => EC.BoardApi.Slides.IndexOf(cvt.SlideContent) == 0);
                                if (targetContrastItem == null)
                                {
                                    // ppt对比视图中，刷新了相机切换以后，发现没有摄像头对比的情况
                                    EC.ContrastViewService.AddViewItem(new ContrastViewItem(EC.BoardApi.Board.GetCameraSlide()));
                                }
                                else if (EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera.Name != cameraInfo.Name)
                                {
                                    // Only one USB camera is kept: choosing a different one
                                    // deselects the previous main preview camera while this
                                    // handler is detached.
                                    CameraListBox.SelectedItems.Remove(EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera);
                                }

                                EC.CameraApi.SwitchCamera(cameraInfo);
                            });
                        }
                    }
                }

                foreach (var item in e.RemovedItems)
                {
                    var wirelessCameraInfo = item as WirelessCameraInfo;
                    if (wirelessCameraInfo != null)
                    {
                        // A board slide matches when its first wireless brush's camera IP, or the
                        // brush's own IP, equals the deselected camera's IP.
                        var needRemoveSlide = EC.BoardApi.Slides.FirstOrDefault(s =>
                            s.Elements.OfType<WirelessCameraVisualBrush>().Any() && (s.Elements.OfType<WirelessCameraVisualBrush>().FirstOrDefault()?.Camera?.Ip == wirelessCameraInfo.Ip
                            || s.Elements.OfType<WirelessCameraVisualBrush>().FirstOrDefault()?.Ip == wirelessCameraInfo.Ip));
                        // 先移除视图
                        var viewModel =
                            EC.ContrastViewService.CurrentSession.ContrastViewItems.FirstOrDefault(x => ReferenceEquals(x.SlideContent, needRemoveSlide));
                        if (viewModel?.SlideContent == null)
                        {
                            // With no view item for that camera, the deselection is reverted.
                            CameraListBox.SelectedItems.Add(item);
                        }
                        else
                        {
                            // 直接删除这个无线摄像头对应的slide，并停止、关闭其播放对象
                            EC.BoardApi.DeleteSlide(viewModel?.SlideContent);
                            // The view item is removed after its slide is deleted, then the
                            // brush's camera is paused and closed.
                            EC.ContrastViewService.RemoveViewItem(viewModel);
                            var visualBroush = viewModel?.SlideContent.Elements.OfType<WirelessCameraVisualBrush>().First();
                            var element = visualBroush?.Camera;
                            element?.Pause();
                            element?.Close();
                        }
                    }
                    else if (item is CameraInfo)
                    {
                        var tempContrastViewModel = EC.ContrastViewService.ContrastListBox.ItemsSource as ObservableCollection<ContrastViewItem>;
                        var targetContrastItem = tempContrastViewModel?.FirstOrDefault(cvt => EC.BoardApi.Slides.IndexOf(cvt.SlideContent) == 0);
                        // Acts only when the camera slide, the item at board index 0, is in the
                        // view.
                        if (targetContrastItem != null)
                        {
                            EC.ContrastViewService.RemoveViewItem(new ContrastViewItem(EC.BoardApi.Board.GetCameraSlide()));
                            // 对比视图的情况下，此时的播放只是显示，需要发出命令，切换相机
                            EC.CameraApi.SwitchCamera(null);
                        }
                    }
                }
            }
            CameraListBox.SelectionChanged += CameraListBox_OnSelectionChanged;
        }

        // 插入对比视图的无线摄像头slide
        private async Task InsertContrastWirelessCameraSlide(string ip)
        {
            // The returned index locates the new slide on the board; its view item is added before
            // any pause, so the four-item count sees it at once.
            EasiCamera.Control.Elements_.WirelessCameraVisualBrush wirelessCameraVisualBrush = SlideHelper.InsertWirelessCameraVisualBrushSlide(ip, out var createSlideIndex);
            ContrastViewItem vItem = new ContrastViewItem(EC.BoardApi.Slides[createSlideIndex]);
            EC.ContrastViewService.AddViewItem(vItem);
            // Resolution goes to 1K, then after 1.5 s the IP joins ContrastIps and bitrate goes to
            // 2M, then 0.8 s more pass, about 2.3 s in all before the picture is inserted.
            EC.WirelessCameraService.TrySendCommand(ip, WirelessTcpCmds.SetResolutionCmd, WirelessTcpCmds.Resolution1KArgs);
            await Task.Delay(1500);
            EC.ContrastViewService.ContrastIps.Add(ip);
            EC.WirelessCameraService.TrySendCommand(ip, WirelessTcpCmds.SetBitRateCmd, WirelessTcpCmds.SetBitRate2MArgs);
            await Task.Delay(800);

            // The slide may be deselected or deleted during the pauses, so the picture is inserted
            // only if the brush still sits on a slide that is on the board.
            if (wirelessCameraVisualBrush != null)
            {
                var currentSlide = Slide.GetSlide(wirelessCameraVisualBrush);
                if (currentSlide != null && EC.BoardApi.Slides.Contains(currentSlide))
                {
                    wirelessCameraVisualBrush.InsertCameraAndRefresh(ip, 1920, 1080);
                }
            }
        }

        // 拍照完成或切换相机会进入的事件
        private void WirelessCameraServiceOnContrastProjectAgain(object sender, string ip)
        {
            // Stops at the first session item whose slide IP matches, so at most one item is
            // resized or made full screen per event.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (EC.BoardApi.CurrentFunctionModule != FunctionModule.ContrastView)
                {
                    return;
                }
                foreach (ContrastViewItem contrastViewItem in EC.ContrastViewService.CurrentSession.ContrastViewItems)
                {
                    // In Normal status, a matching item that is the current slide is reopened at
                    // 1K and the view re-laid out. A matching item elsewhere is made full screen,
                    // after first reopening the current slide's wireless picture when the current
                    // camera is wireless.
                    if (EC.ContrastViewService.CurrentSession.Status == ContrastViewStatus.Normal)
                    {
                        if (EC.BoardApi.CurrentSlide == contrastViewItem.SlideContent && contrastViewItem.SlideContent.GetIp() == ip)
                        {
                            ResizeWirelessCameraItem();
                            EC.ContrastViewService.ResizeViewItem();
                            return;
                        }
                        else if (contrastViewItem.SlideContent.GetIp() == ip)
                        {
                            if (EC.CameraApi.DeviceViewModel.IsCurrentWirelessCamera)
                            {
                                ResizeWirelessCameraItem();
                            }
                            // 重置当前选中的ppt对比项至全屏
                            EC.ContrastViewService.FullScreenViewItem(contrastViewItem);
                            return;
                        }
                    }
                    else if (EC.ContrastViewService.CurrentSession.Status == ContrastViewStatus.FullScreen
                        && contrastViewItem.SlideContent.GetIp() == ip)
                    {
                        // 重置当前选中的ppt对比项至全屏
                        EC.ContrastViewService.FullScreenViewItem(contrastViewItem);
                        return;
                    }
                }
            });
        }

        private void ResizeWirelessCameraItem()
        {
            // Slide and brush are captured now, so the delayed work below acts on this slide even
            // if the current slide changes meanwhile.
            var slide = EC.BoardApi.CurrentSlide;
            var visualBrush = slide.Elements.OfType<WirelessCameraVisualBrush>().First();
            // 关闭当前摄像头
            visualBrush.Close();

            // Commands and pauses run on a pool thread; the element replacement is marshalled back
            // to the dispatcher.
            Task.Run(async () =>
            {
                EC.WirelessCameraService.TrySendCommand(visualBrush.Camera.Ip, WirelessTcpCmds.SetResolutionCmd, WirelessTcpCmds.Resolution1KArgs);
                await Task.Delay(1500);
                EC.WirelessCameraService.TrySendCommand(visualBrush.Camera.Ip, WirelessTcpCmds.SetBitRateCmd, WirelessTcpCmds.SetBitRate2MArgs);
                await Task.Delay(800);
                // The lock serializes the replacement with any code locking the same object. Every
                // wireless brush on the slide is closed and removed before a new one, built from
                // the old brush, is inserted at 1920 by 1080.
                lock (EC.ContrastViewService.LockObject)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // 先移除掉原来的无线摄像头元素
                        foreach (var camera in slide.Elements.OfType<WirelessCameraVisualBrush>().ToList())
                        {
                            camera.Close();
                            slide.Remove(camera);
                        }
                        SlideHelper.InsertNewWirelessCamera(slide, visualBrush, 1920, 1080);
                    });
                }
            });
        }

        // 对比视图开始，无线摄像头ppt投射为1K码流
        private void WirelessCameraServiceOnContrastStartProject(object sender, string ip)
        {
            // Runs on the dispatcher, only in the contrast-view module and only while the session
            // has room for another item.
            Application.Current.Dispatcher.Invoke(async () =>
            {
                if (EC.BoardApi.CurrentFunctionModule != FunctionModule.ContrastView)
                {
                    return;
                }

                if (EC.ContrastViewService.CurrentSession.ContrastViewItems.Count >= 4)
                {
                    EC.Notification.ShowInfo(Lang.Get("Lang.ContrastView.DeleteItemToAddItem"));
                    return;
                }

                // Detached so selecting the camera here doesn't insert a second slide; it stays
                // detached until the insertion below finishes or an early return reattaches it.
                CameraListBox.SelectionChanged -= CameraListBox_OnSelectionChanged;
                var generalCameraInfo = CameraListBox.ItemsSource as ObservableCollection<GeneralCameraInfo>;
                var changedWirelessCameraInfo = generalCameraInfo?.FirstOrDefault(item => item is WirelessCameraInfo && (item as WirelessCameraInfo).Ip == ip);
                if (changedWirelessCameraInfo != null)
                {
                    // The entry is taken at the camera's index in ItemsSource, which relies on
                    // Items keeping the same order.
                    var listCameraItem = CameraListBox.Items.GetItemAt(generalCameraInfo.IndexOf(changedWirelessCameraInfo));
                    if (CameraListBox.SelectedItems.Contains(listCameraItem))
                    {
                        CameraListBox.SelectionChanged += CameraListBox_OnSelectionChanged;
                        return;
                    }
                    CameraListBox.SelectedItems.Add(listCameraItem);
                    // The new-camera notice is shown only in Normal status.
                    if (EC.ContrastViewService.CurrentSession.Status == ContrastViewStatus.Normal)
                    {
                        EC.Notification.ShowInfo(Lang.Get("Lang.ContrastView.NewWirelessCameraAdded", changedWirelessCameraInfo.DisplayName));
                    }
                    await InsertContrastWirelessCameraSlide(ip);
                }
                CameraListBox.SelectionChanged += CameraListBox_OnSelectionChanged;
            });
        }

        // 选中摄像头，在对比视图下默认添加的slide处理方法
        private async Task InitializeDefaultSelectedItemInContrastView()
        {
            // Chooses a default only while the flag is null. If no default is found, the flag
            // stays null, so the next SwitchOn tries again.
            if (!_isDefaultSelectedItemExisted.HasValue)
            {
                _defaultSelectedItem = null;
                // First case: images and slides are both selected. Each selected slide joins the
                // view with decoding scale off, and the last in SelectedItems order becomes the
                // default, so with three slides the third is kept. Then cameras are deselected and
                // every wireless-camera slide on the board is closed and deleted.
                if (EC.ImageApi.ImagesViewModel.Images.ToList().Where(x => x.IsSelected).Any()
                    && SlidelistBox.SelectedItems.Count > 0)
                {
                    foreach (var item in SlidelistBox.SelectedItems)
                    {
                        var selectedItem = item as SlideItem;
                        if (selectedItem != null)
                        {
                            EC.ContrastViewService.AddViewItem(new ContrastViewItem(selectedItem.Slide));
                            _defaultSelectedItem = selectedItem.Slide;
                            ChangeFlexImageDecodingScaleAvailable(selectedItem.Slide, false);
                        }
                    }
                    CameraListBox.SelectedItems.Clear();
                    EC.BoardApi.Slides.Where(s => s.Elements.OfType<WirelessCameraVisualBrush>().Any()).ToList().ForEach(s =>
                    {
                        s.Elements.OfType<WirelessCameraVisualBrush>().FirstOrDefault()?.Close();
                        EC.BoardApi.DeleteSlide(s);
                    });
                }
                else if (EC.BoardApi.CurrentSlide.Elements.Any(e => e is WirelessCameraVisualBrush))
                {
                    var cacheSlide = EC.BoardApi.CurrentSlide;
                    var waitAddVisualBrush = cacheSlide.Elements.OfType<WirelessCameraVisualBrush>().FirstOrDefault();
                    if (waitAddVisualBrush != null)
                    {
                        // 关闭播放当前无线摄像头大画面
                        waitAddVisualBrush.Close();
                        var cameraIp = waitAddVisualBrush.Camera.Ip;
                        EC.ContrastViewService.AddViewItem(new ContrastViewItem(cacheSlide));
                        CameraListBox.SelectedItems.Add(
                            EC.CameraApi.DeviceViewModel.WirelessCameras.First(w => w.Ip == cameraIp));
                        EC.WirelessCameraService.TrySendCommand(cameraIp, WirelessTcpCmds.SetBitRateCmd, WirelessTcpCmds.SetBitRate2MArgs);
                        await Task.Delay(800);
                        // 切换分辨率切换到1K,无须判断是否在对比视图中
                        if (waitAddVisualBrush.Camera.Resolution.Equals(ReservedValues.FourKResolution))
                        {
                            EC.WirelessCameraService.TrySendCommand(cameraIp, WirelessTcpCmds.SetResolutionCmd, WirelessTcpCmds.Resolution1KArgs);
                            await Task.Delay(1500);
                        }
                        // 如果caheslide为null或者不在对比视图中或者无法找到该索引slide，都无法完成摄像头分辨率切换
                        if (cacheSlide != null && EC.BoardApi.CurrentFunctionModule == FunctionModule.ContrastView
                           && EC.BoardApi.Slides.IndexOf(cacheSlide) != -1)
                        {
                            SlideHelper.InsertNewWirelessCamera(cacheSlide, waitAddVisualBrush, 1920, 1080);
                            // The slide becomes the default only if it was still on the board, in
                            // contrast view, after the pauses.
                            _defaultSelectedItem = cacheSlide;
                        }
                    }
                }
                else if (EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera != null)
                {
                    EC.ContrastViewService.AddViewItem(new ContrastViewItem(EC.BoardApi.Board.GetCameraSlide()));
                    CameraListBox.SelectedItems.Add(EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera);
                    _defaultSelectedItem = _cacheCameraSlideItem.Slide;

                }
                // In the wireless case this runs after the pauses, when SwitchOn has already
                // attached the camera handler, so clearing the selection goes through its removal
                // branch.
                if (_defaultSelectedItem != null)
                {
                    _isDefaultSelectedItemExisted = true;
                }
                else
                {
                    CameraListBox.SelectedItems.Clear();
                }
            }
        }

        private void AddCameraElementToSlideListBox()
        {
            // Rebuilds the cached camera slide item and shrinks its bounds to the area the camera
            // element fills.
            _cacheCameraSlideItem = SlideHelper.CreateSlideItem(EC.BoardApi.Board.GetCameraSlide());
            var transformSlide = _cacheCameraSlideItem.Slide as TransformSlide;
            // The first non-ink element on the slide is taken as the camera picture.
            var el = transformSlide.Elements.FirstOrDefault(x => !(x is Ink));
            if (el != null)
            {
                var elWidth = el.ActualWidth;
                var elHeight = el.ActualHeight;
                // At 90 or 270 degrees, and at -90 or -270 since the remainder is taken absolute,
                // width and height are swapped; 180 gives |0 - 90| = 90, so no swap.
                if (Sytazo.Mathematics.Nearly.Equals(Math.Abs(Math.Abs(transformSlide.RotateAngle % 180) - 90), 0))
                {
                    elWidth = el.Height;
                    elHeight = el.Width;
                }

                var ratiox = transformSlide.ActualWidth / elWidth;
                var ratioy = transformSlide.ActualHeight / elHeight;
                // The smaller ratio is the fit scale, and bounds are scaled by its inverse about
                // the slide centre. For a 1920 by 1080 slide and a 1280 by 720 element, the ratio
                // is 1.5, so bounds 0,0,1920,1080 become 320,180,1280,720.
                var ratio = ratiox < ratioy ? ratiox : ratioy;
                var clipMatrix = new ScaleTransform(1 / ratio, 1 / ratio, transformSlide.ActualWidth / 2, transformSlide.ActualHeight / 2);
                _cacheCameraSlideItem.SlideBounds = Rect.Transform(_cacheCameraSlideItem.SlideBounds, clipMatrix.Value);
            }
            _cacheCameraSlideItem.Index = Int32.MinValue;
            (SlidelistBox.ItemsSource as ObservableCollection<SlideItem>).Add(_cacheCameraSlideItem);
        }

        private void InitializedCurrentSessionViewItems()
        {
            // Selects every slide entry whose slide, compared by reference, is already in the
            // current session; without a session, or with an empty one, nothing is selected.
            if (EC.ContrastViewService.CurrentSession != null && EC.ContrastViewService.CurrentSession.ContrastViewItems.Any())
            {
                foreach (var slideListBoxItem in SlidelistBox.ItemsSource)
                {
                    var slideItem = slideListBoxItem as SlideItem;
                    if (slideItem != null)
                    {
                        if (EC.ContrastViewService.CurrentSession.ContrastViewItems.Any(x => ReferenceEquals(x.SlideContent, slideItem.Slide)))
                        {
                            SlidelistBox.SelectedItems.Add(slideItem);
                        }
                    }
                }
            }
        }

        private void SlidelistBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (var item in e.AddedItems)
            {
                var selectedItem = item as SlideItem;
                if (selectedItem != null)
                {
                    // Same four-item limit as the camera list: a fifth slide is refused with a
                    // popup and deselected.
                    if (EC.ContrastViewService.CurrentSession.ContrastViewItems.Count >= 4)
                    {
                        var selectedItemContainer = SlidelistBox.ItemContainerGenerator.ContainerFromItem(selectedItem) as ListBoxItem;
                        if (selectedItemContainer != null)
                        {
                            PopupHelper.ShowOrHideContentPopup(selectedItemContainer, typeof(TriangleToolTips), new object[] { string.Format(Lang.Get("Lang.ContrastView.CountOverFlow"), Environment.NewLine), TriangleDirction.Right }, true,
                                          -(int)selectedItemContainer.ActualWidth / 2, (int)selectedItemContainer.ActualHeight / 2);
                        }
                        SlidelistBox.SelectedItems.Remove(selectedItem);
                        continue;
                    }
                    // ppt添加时，加入对比视图
                    ChangeFlexImageDecodingScaleAvailable(selectedItem.Slide, false);
                    EC.ContrastViewService.AddViewItem(new ContrastViewItem(selectedItem.Slide));
                }
            }


            foreach (var item in e.RemovedItems)
            {
                var removedItem = item as SlideItem;
                if (removedItem != null)
                {
                    var tempTargetSlide = removedItem.Slide;
                    var tempSearchVItem =
                        EC.ContrastViewService.CurrentSession.ContrastViewItems.FirstOrDefault(x => ReferenceEquals(x.SlideContent, tempTargetSlide));
                    // 先将对比视图中存储的对象移除
                    EC.ContrastViewService.RemoveViewItem(tempSearchVItem);
                    // ppt取消选择，从对比视图中移除
                    ChangeFlexImageDecodingScaleAvailable(removedItem.Slide, true);
                    // 清除缓存的默认选中对象
                    if (ReferenceEquals(removedItem.Slide, _defaultSelectedItem))
                    {
                        // The flag becomes false rather than null, so later SwitchOn calls in this
                        // session don't choose a default again.
                        _defaultSelectedItem = null;
                        _isDefaultSelectedItemExisted = false;
                    }
                }
            }
        }

        // 改变图片是否需要降噪处理情况，对比视图且动画视图下改为false，剩余情况改为默认值true
        private void ChangeFlexImageDecodingScaleAvailable(Slide slide, bool enableDecodingScale)
        {
            // Only the first FlexibleImage found under the slide is changed; a slide without one
            // is left alone.
            var flexImage = VisualHelper.FindVisualDescendant<FlexibleImage>(slide);
            if (flexImage != null)
            {
                flexImage.IsDecodingScaleEnabled = enableDecodingScale;
            }
        }

        #endregion
        public override void SwitchOff()
        {
            // Detaches the list handlers and the item-removed and disconnect handlers, then drops
            // the cached camera entry from the slide list; the two projection handlers stay
            // subscribed and check the function module themselves.
            SlidelistBox.SelectionChanged -= SlidelistBox_SelectionChanged;

            CameraListBox.SelectionChanged -= CameraListBox_OnSelectionChanged;

            EC.ContrastViewService.ItemRemoved -= ContrastViewServiceOnItemRemoved;

            EC.WirelessCameraService.Disconnected -= WirelessCameraService_Disconnected;

            (SlidelistBox.ItemsSource as ObservableCollection<SlideItem>)?.Remove(_cacheCameraSlideItem);
        }
    }
}
