/*
 * Backs the camera settings menu. Its camera and resolution lists bind to DeviceViewModel, and
 * other panels bind to the capture, frame and preview objects of CameraApi. Picking a camera or a
 * resolution calls SwitchCamera or SwitchResolution directly. On Loaded, both combo boxes have
 * their inner ScrollViewer scrolled to the top. A button closes the popup and then opens the
 * camera setting window as a modal dialog.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Windows.Threading;
using EasiCamera.Util;

namespace EasiCamera.UI
{
    /// <summary>
    /// SystemSettingMenu.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSettingMenu
    {
        public SystemSettingMenu()
        {
            InitializeComponent();

            // 设计模式下退出
            // -------------------------------------------------
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                // In the designer everything after this point is skipped, so the designer never
                // touches the camera objects below.
                return;
            }

            // 列表显示的属性绑定
            // -------------------------------------------------
            DataContext = EC.CameraApi.DeviceViewModel;

            // 使用视频处理中的属性绑定
            QualityStackPanel.DataContext = EC.CameraApi.CaptureParameter;
            FocusSettings.DataContext = EC.CameraApi.PictureFrameParatmeters;
            QualityContainerPanel.DataContext = EC.CameraApi.DeviceViewModel.MainPreViewElement;

            Loaded += SystemSettingMenu_Loaded;
        }

        private void SystemSettingMenu_Loaded(object sender, RoutedEventArgs e)
        {
            SetScrollViewerTop(CameraListBox);
            SetScrollViewerTop(ResolutionListBox);
        }

        // 选择摄像头
        // -------------------------------------------------
        private void CameraListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While the menu is not visible, selection changes do not switch the camera. The
            // resolution list behaves differently: it switches regardless of visibility and only
            // skips the event report.
            if (IsVisible == false)
            {
                return;
            }

            var item = CameraListBox.SelectedItem as CameraInfo;
            if (CameraListBox.SelectedItem != null)
            {
                EC.CameraApi.SwitchCamera(item);
            }
        }

        // 选择分辨率
        // -------------------------------------------------
        private void ResolutionListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ResolutionListBox.SelectedItem != null)
            {
                EC.CameraApi.SwitchResolution((CamResolution)ResolutionListBox.SelectedItem);

                if (IsVisible == true)
                {
                    EC.EventReporter.ReportEvent("adj_resolutionChanged", ResolutionListBox.SelectedItem.ToString());
                }
            }
        }

        /// <summary>
        /// 设置ComboBox下的滚动容器的滚动位置
        /// </summary>
        /// <param name="listBox"></param>
        public void SetScrollViewerTop(ComboBox listBox)
        {
            var scrollViewer = VisualHelper.FindVisualDescendant<ScrollViewer>(listBox);

            if (scrollViewer != null)
            {
                // Removing the handler before adding it keeps a single Loaded handler even when
                // SetScrollViewerTop runs on every Loaded of the menu.
                scrollViewer.Loaded -= ScrollViewer_Loaded;
                scrollViewer.Loaded += ScrollViewer_Loaded;
                // Besides the Loaded handler, a further scroll to the top is queued through
                // DispatcherTask.Start.
                DispatcherTask.Start(500.0, () =>
                {
                    scrollViewer.ScrollToTop();
                    scrollViewer.ScrollToVerticalOffset(0);

                });
            }
        }

        private void ScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as ScrollViewer)?.ScrollToTop();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            PopupHelper.CloseCurrentPopup();
            // ShowDialog runs from a queued dispatcher call, so this click handler returns before
            // the modal loop starts.
            Dispatcher.InvokeAsync(() =>
            {
                CameraSettingWindow.Instance.ShowDialog();
            });
        }
    }
}
