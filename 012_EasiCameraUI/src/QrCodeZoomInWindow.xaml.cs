/*
 * Shows a QR code image in a dialog sized to the full bounds of the screen that holds the main
 * window, and starts a storyboard once it is loaded. The close button hides it. A change of app
 * type hides it and stops the share dialog from coming back. When the window closes, it
 * unsubscribes from AppConfig and, unless that flag was cleared, opens a QrCodeShareDialog owned
 * by the main window.
 */
using Sytazo.Windows.Notifications;
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using static EasiCamera.EC;
using System.Windows.Media.Animation;
using Screen = System.Windows.Forms.Screen;

namespace EasiCamera.UI
{
    /// <summary>
    /// QrCodeZoomInWindow.xaml 的交互逻辑
    /// </summary>
    public partial class QrCodeZoomInWindow : ContentDialog
    {
        /// <summary>
        /// Stays true unless the app type changes. It decides whether closing reopens the share
        /// dialog.
        /// </summary>
        private bool _needToShowQrCodeAgain = true;
        public QrCodeZoomInWindow(string qrFilePath)
        {
            InitializeComponent();
            Loaded += QrWindow_Loaded;
            // Screen.FromHandle picks the monitor that contains the main window. Its Bounds are
            // the full screen area, taskbar included.
            Screen ScreenInfo = Screen.FromHandle(new WindowInteropHelper(Application.Current.MainWindow).Handle);
            Width = ScreenInfo.Bounds.Width;
            Height = ScreenInfo.Bounds.Height;
            CloseButton.Click += (s, e) =>
            {
                EventReporter.ReportEvent("QrCode_ZoomOut");
                Hide();
            };
            // new Uri throws UriFormatException when qrFilePath is not an absolute path or URI.
            var uri = new Uri(qrFilePath);
            var bmp = new BitmapImage(uri);
            QrImage.Source = bmp;
            Closed += async (sender, args) =>
            {
                // The AppConfig handler is removed on close, so the static event no longer holds
                // this dialog.
                AppConfig.AppTypeChanged -= AppConfig_AppTypeChanged;
                if (_needToShowQrCodeAgain)
                {
                    await new QrCodeShareDialog(true)
                    {
                        Owner = Application.Current.MainWindow
                    }.ShowAsync();
                }
            };
            AppConfig.AppTypeChanged += AppConfig_AppTypeChanged;

        }

        private void AppConfig_AppTypeChanged(object sender, AppTypeChangedArgument e)
        {
            _needToShowQrCodeAgain = false;
            Hide();
        }

        private void QrWindow_Loaded(object sender, RoutedEventArgs e)
        {
            (Resources["StoryBoard.ShowQrImage"] as Storyboard)?.Begin();
        }
        /// <summary>
        /// Example: Width 1920 gives a 600 square and Width 3840 gives 1200. A width from 1401 to
        /// 1440 matches no branch and leaves QrBorder unchanged.
        /// </summary>
        private void AdjustImageSize()
        {
            if (Width > 3800)
            {
                QrBorder.Width = 1200;
                QrBorder.Height = 1200;
            }
            if (Width > 1440 && Width <= 3800)
            {
                QrBorder.Width = 600;
                QrBorder.Height = 600;
            }
            if (Width > 0 && Width <= 1400)
            {
                QrBorder.Width = 400;
                QrBorder.Height = 400;
            }
        }

    }
}
