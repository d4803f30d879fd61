/*
 * Settings toolbar item for the main window. A normal click opens the camera settings window when
 * wireless cameras exist, and otherwise shows or hides the system settings popup. A click while
 * the item is slide-disabled asks the board to reveal the selected item and shows a notice.
 */
using Sytazo.Windows;
using Sytazo.Windows.Localization;
using System.Windows;
using System.Windows.Data;

namespace EasiCamera.UI {
    public class SettingDisplayToolBarItem : DisplayToolBarItem {
        public SettingDisplayToolBarItem() : base(false, ItemType.IconText) {
            SortHint = 132;

            FunctionModule = FunctionModule.MainWindow;

            var slideBinding = new Binding {
                Path = new PropertyPath("CurrentSlide"),
                Source = EC.BoardApi.Board,
                Converter = new SlideToButtonDisabledConverter()
            };


            this.SetBinding(IsCanClickDisabledProperty, slideBinding);
        }

        protected override void OnNormalClick(object sender, RoutedEventArgs e) {
            base.OnNormalClick(sender, e);


            // This returns before either branch, so a source that is not an element opens nothing,
            // even when wireless cameras exist.
            if (!(e.OriginalSource is FrameworkElement element)) {
                return;
            }
            if (EC.CameraApi.DeviceViewModel.WirelessCameras.Count > 0) {
                // ShowDialog blocks, so the event below is reported only after the window closes.
                CameraSettingWindow.Instance.ShowDialog();
            } else {
                PopupHelper.ShowOrHideContentPopup(element, typeof(SystemSettingMenu), xOffset: -16);
            }            
            EC.EventReporter.ReportEvent("tb_settingPenel");
        }

        protected override void OnDisabledClick(object sender, RoutedEventArgs e) {
            base.OnDisabledClick(sender, e);
            EC.BoardApi.RaiseTryToSetSelectedItemVisible();
            EC.Notification.ShowInfoSmartly(Lang.Get("Lang.Info.EnhanceImageReturnToCamera"));
        }
    }
}
