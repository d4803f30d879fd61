using System.ComponentModel;
using System.Windows.Controls;

namespace EasiCamera.UI
{
    /// <summary>
    /// The camera settings window (wired and wireless cameras): picks the main camera and the
    /// resolution of the preview. The one window is hidden, not closed, so it can be shown again.
    /// </summary>
    public partial class CameraSettingWindow
    {
        private static CameraSettingWindow _instance;

        private CameraSettingWindow()
        {
            InitializeComponent();
            DataContext = EC.CameraApi.DeviceViewModel;
        }

        public static CameraSettingWindow Instance => _instance ?? (_instance = new CameraSettingWindow());

        private void CamerasListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ListBox) sender).SelectedItem is GeneralCameraInfo camera)
            {
                EC.CameraApi.DeviceViewModel.SetMainCamera(camera);
                EC.CameraApi.DeviceViewModel.SwitchToCameraOrMainCamera(camera);
            }
        }

        private void ResolutionsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ComboBox) sender).SelectedItem is CamResolution resolution)
            {
                EC.CameraApi.SwitchResolution(resolution);
            }
        }

        private void CameraSettingWindow_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
