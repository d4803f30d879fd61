/*
 * Main-window toolbar item that flips the wireless-camera projection flag. Its visibility follows
 * the wireless camera count.
 */
using Sytazo.Windows.Input;
using System.Windows;
using System.Windows.Data;

namespace EasiCamera.UI {
    public class ScreenProjectionDisplayToolBarItem : DisplayToolBarItem {
        public ScreenProjectionDisplayToolBarItem() : base(false, ItemType.IconText) {
            SortHint = 136;
            FunctionModule = FunctionModule.MainWindow;

            // Visibility is recomputed as wireless cameras are added or removed.
            var binding = new Binding {
                Path = new PropertyPath("Count"),
                Source = EC.CameraApi.DeviceViewModel.WirelessCameras,
                Converter = new IntMoreThanToVisibilityConverter()
            };
            SetBinding(VisibilityProperty, binding);

            Command = new DelegateCommand(() => {
                // Each run inverts CanProject, so two clicks restore the original value.
                EC.WirelessCameraService.CanProject = !EC.WirelessCameraService.CanProject;
            });
        }
    }
}
