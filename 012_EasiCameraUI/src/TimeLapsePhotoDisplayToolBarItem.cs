/*
 * Time-lapse capture toolbar item. Like the photo item, the camera count enables it and the
 * current slide sets its click-disabled state, but it has no command. A normal click opens a
 * countdown dialog when a live, unfrozen camera exists, and otherwise posts an unfreeze message.
 */
using Sytazo.Windows;
using Sytazo.Windows.Localization;
using System.Windows;
using System.Windows.Data;

namespace EasiCamera.UI {
    public class TimeLapsePhotoDisplayToolBarItem : DisplayToolBarItem {

        public TimeLapsePhotoDisplayToolBarItem() : base(false, ItemType.IconText) {

            SortHint = 92;

            FunctionModule = FunctionModule.MainWindow;

            var binding = new Binding {
                Path = new PropertyPath("Count"),
                Source = EC.CameraApi.DeviceViewModel.AllCameras,
                Converter = new TakePhotoButtonEnableConverter()
            };

            var slideBinding = new Binding {
                Path = new PropertyPath("CurrentSlide"),
                Source = EC.BoardApi.Board,
                Converter = new SlideToButtonDisabledConverter()
            };


            SetBinding(IsEnabledProperty, binding);
            SetBinding(IsCanClickDisabledProperty, slideBinding);
        }

        /// <summary>
        /// The notice order matches the photo item.
        /// </summary>
        protected override void OnDisabledClick(object sender, RoutedEventArgs e) {
            base.OnDisabledClick(sender, e);
            EC.Notification.ShowInfoSmartly(Lang.Get("Lang.Info.TakePhotoReturnToCamera"));
            EC.BoardApi.RaiseTryToSetSelectedItemVisible();
        }

        protected override void OnNormalClick(object sender, RoutedEventArgs e) {
            base.OnNormalClick(sender, e);
            // MainPreViewElement must be non-null here; only CameraInstance is checked for null.
            var camera = EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance;
            // A null camera and a frozen camera both take the message branch.
            if (camera != null && camera.IsFreeze == false) {
                // The event is reported only when the dialog actually opens.
                EC.EventReporter.ReportEvent("tb_timeLapsePhotoCapture");
                var dialog = new CountDownSelectDialog {
                    Owner = Application.Current.MainWindow
                };
                // This blocks until the countdown dialog closes.
                dialog.ShowDialog();                
            } else {
                EC.BoardApi.RaiseNotifyMessage(Lang.Get("Lang.Info.UnFreezeBeforeCapture"));
            }
        }
    }
}
