using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Sytazo.Windows.Localization;

namespace EasiCamera.UI
{
    /// <summary>
    /// The camera settings window (wired and wireless cameras): picks the main camera and the
    /// resolution of the preview. The one window is hidden, not closed, so it can be shown again.
    /// </summary>
    public class CameraSettingWindow : Window
    {
        private static CameraSettingWindow _instance;

        private CameraSettingWindow()
        {
            Title = Lang.Get("Lang.DisplayToolBar.Setting");
            Width = 360;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var devices = EC.CameraApi.DeviceViewModel;
            var cameras = new ListBox { ItemsSource = devices.AllCameras, DisplayMemberPath = nameof(GeneralCameraInfo.DisplayName) };
            cameras.SelectionChanged += (sender, e) =>
            {
                if (cameras.SelectedItem is GeneralCameraInfo camera)
                {
                    devices.SetMainCamera(camera);
                    devices.SwitchToCameraOrMainCamera(camera);
                }
            };
            var resolutions = new ComboBox();
            resolutions.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(devices.Resolutions)) { Source = devices });
            resolutions.SelectionChanged += (sender, e) =>
            {
                if (resolutions.SelectedItem is CamResolution resolution)
                {
                    EC.CameraApi.SwitchResolution(resolution);
                }
            };
            Content = new StackPanel { Margin = new Thickness(12), Children = { cameras, resolutions } };
            Closing += (sender, e) =>
            {
                e.Cancel = true;
                Hide();
            };
        }

        public static CameraSettingWindow Instance => _instance ?? (_instance = new CameraSettingWindow());
    }
}
