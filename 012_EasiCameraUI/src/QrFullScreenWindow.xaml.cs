/*
 * Shows the given QR code image in its own window, which closes as soon as a mouse button is
 * released on it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace EasiCamera.UI
{
    /// <summary>
    /// QrFullScreenWindow.xaml 的交互逻辑
    /// </summary>
    public partial class QrFullScreenWindow
    {
        public QrFullScreenWindow(ImageSource source)
        {
            InitializeComponent();

            QrCodeImage.Source = source;
        }

        private void QrFullScreenWindow_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
