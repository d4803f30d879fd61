using System;
using System.Windows;
using System.Windows.Controls;

namespace EasiCamera.UI
{
    /// <summary>
    /// NoTabletDeviceDialog.xaml 的交互逻辑
    /// </summary>
    public partial class NoTabletDeviceDialog
    {
        public NoTabletDeviceDialog()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 确认按钮
        ///关闭EasiCamera.UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Hidden first so the dialog goes away before the process exits with code 0.
            Hide();
            Environment.Exit(0);
        }
    }
}
