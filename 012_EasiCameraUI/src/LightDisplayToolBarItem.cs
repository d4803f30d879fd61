/*
 * Toolbar item that runs the light open/close command, in the main window only. Its visibility
 * follows the main preview's camera, compared with the half-USB camera type.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace EasiCamera.UI {
    public class LightDisplayToolBarItem : DisplayToolBarItem {
        public LightDisplayToolBarItem() : base(false, ItemType.IconText){
            SortHint = 121;

            FunctionModule = FunctionModule.MainWindow;

            var binding = new Binding {
                Path = new PropertyPath("Camera"),
                Source = EC.CameraApi.DeviceViewModel.MainPreViewElement,
                Converter = new VelsatecCameraButtonVisibilityConverter(),
                ConverterParameter = VelsatecCameraType.VelsatecHalfUsbCamera
            };
            // The binding tracks Camera, so visibility updates when the preview's camera changes.
            this.SetBinding(VisibilityProperty, binding);

            Command = ECCommands.OpenOrCloseLight;
        }
    }
}
