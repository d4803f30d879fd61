/*
 * Shows update status as one of five layouts chosen by WindowType, plus a progress bar and
 * percentage fed through Progress. While the window is hidden, a tray icon stands in for it, and
 * clicking that icon restores the window. The window is dragged by hand: the left button captures
 * the mouse, and moves shift the window by the pointer's screen delta. Releasing the button frees
 * the capture.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Mouse = System.Windows.Input.Mouse;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using System;
using System.Windows.Media;
using System.Windows.Forms;
using System.Drawing;

namespace DrareNex
{
    /// <summary>
    /// UpdateInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateInfoWindow : Window
    {
        double _progress;
        UpdateWindowType _windowType;
        readonly NotifyIcon _taskbarIcon;
        Point _oldPoint;
        Point _curPoint;
        bool _mouseDown;

        public double Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                ProgressBar.Value = _progress;
                // The value is treated as a fraction and scaled to a percentage, so 0.25 shows as
                // "25%". A fresh NumberFormatInfo gives culture-independent formatting, so the
                // decimal separator is always ".".
                ProgressText.Text = (_progress * 100).ToString(new NumberFormatInfo()) + "%";
            }
        }

        public UpdateWindowType WindowType
        {
            get { return _windowType; }
            set
            {
                _windowType = value;
                // Only BeingUpdate shows the progress grid and minimize button and hides OK. Every
                // other state shows OK so the user can close the window. UpdateComplete alone
                // clears the text and shows the extra panel.
                switch (_windowType)
                {
                    case UpdateWindowType.IsNewest:
                        UpdateText.Text = Langer.GetLan("txtIsNewest");
                        UpdateImage.NormalImage = Langer.GetLan("NewestPath");
                        UpdateImage.PressedImage = Langer.GetLan("NewestPath");
                        OkButton.Visibility = Visibility.Visible;
                        WechatPanel.Visibility = Visibility.Collapsed;
                        ProgressGrid.Visibility = Visibility.Collapsed;
                        MinimizeButton.Visibility = Visibility.Collapsed;
                        break;
                    case UpdateWindowType.BeingUpdate:
                        UpdateText.Text = Langer.GetLan("txtBeingUpdate");
                        UpdateImage.NormalImage = Langer.GetLan("DownloadPath");
                        UpdateImage.PressedImage = Langer.GetLan("DownloadPath");
                        OkButton.Visibility = Visibility.Collapsed;
                        WechatPanel.Visibility = Visibility.Collapsed;
                        ProgressGrid.Visibility = Visibility.Visible;
                        MinimizeButton.Visibility = Visibility.Visible;
                        break;
                    case UpdateWindowType.UpdateFailed:
                        UpdateText.Text = Langer.GetLan("txtUpdateFailed");
                        UpdateImage.NormalImage = Langer.GetLan("UpdateFailedPath");
                        UpdateImage.PressedImage = Langer.GetLan("UpdateFailedPath");
                        OkButton.Visibility = Visibility.Visible;
                        WechatPanel.Visibility = Visibility.Collapsed;
                        ProgressGrid.Visibility = Visibility.Collapsed;
                        MinimizeButton.Visibility = Visibility.Collapsed;
                        break;
                    case UpdateWindowType.UpdateComplete:
                        UpdateText.Text = "";
                        UpdateImage.NormalImage = Langer.GetLan("UpdateFinishPath");
                        UpdateImage.PressedImage = Langer.GetLan("UpdateFinishPath");
                        OkButton.Visibility = Visibility.Visible;
                        WechatPanel.Visibility = Visibility.Visible;
                        ProgressGrid.Visibility = Visibility.Collapsed;
                        MinimizeButton.Visibility = Visibility.Collapsed;
                        break;
                    case UpdateWindowType.PartialComplete:
                        UpdateText.Text = Langer.GetLan("txtPartialFinish");
                        UpdateImage.NormalImage = Langer.GetLan("UpdateFinishPath");
                        UpdateImage.PressedImage = Langer.GetLan("UpdateFinishPath");
                        OkButton.Visibility = Visibility.Visible;
                        WechatPanel.Visibility = Visibility.Collapsed;
                        ProgressGrid.Visibility = Visibility.Collapsed;
                        MinimizeButton.Visibility = Visibility.Collapsed;
                        break;
                }
            }
        }

        public UpdateInfoWindow()
        {
            InitializeComponent();
            MinimizeButton.NormalImage = Langer.GetLan("MinimizePath");
            MinimizeButton.PressedImage = Langer.GetLan("MinimizePath");
            // The tray icon starts hidden and reuses the running application's executable icon,
            // with the in-progress text as its tooltip.
            _taskbarIcon = new NotifyIcon
            {
                Visible = false,
                Text = Langer.GetLan("txtBeingUpdate"),
                Icon = System.Drawing.Icon.ExtractAssociatedIcon(Application.Current.GetType().Assembly.Location)
            };
            _taskbarIcon.MouseClick += (s, e) => Visibility = Visibility.Visible;
            // Minimize collapses the window rather than minimizing it, which fires
            // IsVisibleChanged and brings up the tray icon.
            MinimizeButton.Click += (s, e) => Visibility = Visibility.Collapsed;
            OkButton.Click += (s, e) => Close();
            MouseLeftButtonDown += UpdateInfoWindow_MouseLeftButtonDown;
            MouseMove += UpdateInfoWindow_MouseMove;
            MouseLeftButtonUp += UpdateInfoWindow_MouseLeftButtonUp;
            // Keeps exactly one of window and tray icon visible: the icon appears whenever the
            // window is not visible and hides again when it returns.
            IsVisibleChanged += (s, e) => _taskbarIcon.Visible = Visibility != Visibility.Visible;
            // Hiding the icon on close stops it from lingering in the tray after the window is
            // gone.
            Closing += (s, e) => _taskbarIcon.Visible = false;
        }

        private void UpdateInfoWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing capture and clearing the flag ends the drag, so later moves no longer
            // shift the window.
            Mouse.Capture(null);
            _mouseDown = false;
        }

        private void UpdateInfoWindow_MouseMove(object sender, MouseEventArgs e)
        {
            // All three checks are needed: a move with the button up, or after capture was lost,
            // must not drag.
            if (_mouseDown && IsMouseCaptured && e.LeftButton == MouseButtonState.Pressed)
            {
                _curPoint = PointToScreen(e.GetPosition(this));
                // PointToScreen gives device pixels, while Left and Top are device-independent
                // units, so the delta is converted first; at 150% scaling a 30-pixel move becomes
                // 20 units.
                var moveVector = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(_curPoint - _oldPoint);
                Left += moveVector.X;
                Top += moveVector.Y;
                // Storing the current point makes each move apply only the increment since the
                // previous one.
                _oldPoint = _curPoint;
            }
        }

        private void UpdateInfoWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(e.ButtonState == MouseButtonState.Pressed)
            {
                // Capturing the mouse keeps move events arriving even when the pointer outruns the
                // window's edge.
                Mouse.Capture(this);
                _oldPoint = PointToScreen(e.GetPosition(this));
                _mouseDown = true;
            }
        }
    }
}
