/*
 * Shows a text message and collapses it 1.5 seconds later. Each Show replaces the pending hide
 * timer, so a new message always gets the full interval.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace EasiCamera.Control
{
    /// <summary>
    /// SelfDisappearNotifier.xaml 的交互逻辑
    /// </summary>
    public partial class SelfDisappearNotifier : UserControl
    {
        private DispatcherTimer _hideTimer;
        public SelfDisappearNotifier()
        {
            InitializeComponent();
        }

        public void Show(string info)
        {
            // Null or empty text is ignored, and any message already showing keeps its timer.
            if (string.IsNullOrEmpty(info))
            {
                return;
            }

            // The old timer is stopped and dropped so its Tick cannot hide the new message early.
            if (_hideTimer != null)
            {
                _hideTimer.Stop();
                _hideTimer = null;
            }
            Visibility = Visibility.Visible;
            noti.Text = info;

            InitTimer();
            _hideTimer?.Start();
        }

        void InitTimer()
        {
            _hideTimer = new DispatcherTimer();
            _hideTimer.Interval = TimeSpan.FromSeconds(1.5);
            _hideTimer.Tick += HideTimer_Tick;
        }

        private void HideTimer_Tick(object sender, EventArgs e)
        {
            _hideTimer.Stop();
            Visibility = Visibility.Collapsed;
        }
    }
}
