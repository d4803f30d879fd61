/*
 * Toolbar item that opens the image-enhance dialog. Its visibility follows the main preview's
 * camera, and its click-disabled state follows the board's current slide. A normal click reports
 * the event and opens the dialog. A disabled click asks the board to reveal the selected item and
 * shows a notice.
 */
using Sytazo.Windows;
using Sytazo.Windows.Localization;
using System.Windows;
using System.Windows.Data;

namespace EasiCamera.UI {
    public class ImageEnhanceDisplayToolBarItem : DisplayToolBarItem {

        public ImageEnhanceDisplayToolBarItem() : base(false, ItemType.IconText) {

            SortHint = 101;

            FunctionModule = FunctionModule.MainWindow;
            // The converter is given VelsatecHalfUsbCamera, so visibility depends on the camera
            // being compared with that type.
            var binding = new Binding {
                Path = new PropertyPath("Camera"),
                Source = EC.CameraApi.DeviceViewModel.MainPreViewElement,
                Converter = new VelsatecCameraButtonVisibilityConverter(),
                ConverterParameter = VelsatecCameraType.VelsatecHalfUsbCamera
            };
            this.SetBinding(VisibilityProperty, binding);

            // This binding is re-evaluated whenever CurrentSlide changes;
            // SlideToButtonDisabledConverter holds the rule.
            var slideBinding = new Binding {
                Path = new PropertyPath("CurrentSlide"),
                Source = EC.BoardApi.Board,
                Converter = new SlideToButtonDisabledConverter()
            };
            this.SetBinding(IsCanClickDisabledProperty, slideBinding);
        }

        protected override void OnNormalClick(object sender, RoutedEventArgs e) {
            base.OnNormalClick(sender, e);
            EC.EventReporter.ReportEvent("ie_enter");

            var dialog = new EnhanceModesDialog {
                Owner = Application.Current.MainWindow
            };
            // ShowDialog blocks until the dialog closes, and the owner keeps the dialog in front
            // of the main window.
            dialog.ShowDialog();            
        }

        protected override void OnDisabledClick(object sender, RoutedEventArgs e) {
            base.OnDisabledClick(sender, e);
            EC.BoardApi.RaiseTryToSetSelectedItemVisible();
            EC.Notification.ShowInfoSmartly(Lang.Get("Lang.Info.EnhanceImageReturnToCamera"));
        }
    }
}
