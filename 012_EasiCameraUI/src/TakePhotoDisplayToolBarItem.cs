/*
 * Capture toolbar item for the main window that runs the capture command. The camera count enables
 * it, and the current slide sets its click-disabled state. A disabled click shows a
 * return-to-camera notice and asks the board to reveal the selected item.
 */
using Sytazo.Windows;
using Sytazo.Windows.Localization;
using System.Windows;
using System.Windows.Data;

namespace EasiCamera.UI {
    public class TakePhotoDisplayToolBarItem : DisplayToolBarItem {

        public TakePhotoDisplayToolBarItem() : base(false, ItemType.IconText) {

            Command = ECCommands.CaptureImage;
            SortHint = 91;

            FunctionModule = FunctionModule.MainWindow;

            // The take-photo converter turns the camera count into IsEnabled.
            Binding binding = new Binding {
                Path = new PropertyPath("Count"),
                Source = EC.CameraApi.DeviceViewModel.AllCameras,
                Converter = new TakePhotoButtonEnableConverter()
            };

            Binding slideBinding = new Binding {
                Path = new PropertyPath("CurrentSlide"),
                Source = EC.BoardApi.Board,
                Converter = new SlideToButtonDisabledConverter()
            };

            this.SetBinding(IsEnabledProperty, binding);
            this.SetBinding(IsCanClickDisabledProperty, slideBinding);
        }

        protected override void OnDisabledClick(object sender, RoutedEventArgs e) {
            base.OnDisabledClick(sender, e);
            // The notice is shown before the reveal request, the reverse of the order in the
            // enhance item.
            EC.Notification.ShowInfoSmartly(Lang.Get("Lang.Info.TakePhotoReturnToCamera"));
            EC.BoardApi.RaiseTryToSetSelectedItemVisible();
        }

        protected override void OnNormalClick(object sender, RoutedEventArgs e) {
            base.OnNormalClick(sender, e);
            EC.EventReporter.ReportEvent("tb_captureImage");
        }
    }
}
