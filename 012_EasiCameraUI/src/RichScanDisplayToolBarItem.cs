/*
 * Main-window toolbar item whose command lays a scan control over the main grid. Its enabled state
 * follows the camera count.
 */
using Sytazo.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace EasiCamera.UI {
    public class RichScanDisplayToolBarItem : DisplayToolBarItem {

        public RichScanDisplayToolBarItem() : base(false, ItemType.IconText) {
            Command = new DelegateCommand(() => {
                var grid = EC.UiService.TheMainGrid;
                // Each run adds another control instance to the grid.
                var richText = new ScanControl();
                grid.Children.Add(richText);
            });

            SortHint = 32;
            FunctionModule = FunctionModule.MainWindow;

            // The count of all cameras is converted to an enabled flag.
            var isEnableBinding = new Binding {
                Path = new PropertyPath("Count"),
                Source = EC.CameraApi.DeviceViewModel.AllCameras,
                Converter = new NoCameraDisableConverter(),
            };

            this.SetBinding(IsEnabledProperty, isEnableBinding);
        }
    }
}
