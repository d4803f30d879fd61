using EasiCamera.Util;
using EasiCamera.UI;
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using Application = System.Windows.Application;
using Window = System.Windows.Window;

namespace EasiCamera
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : IUiService
    {
        public MainWindow()
        {
            InitializeComponent();
            // The view registers its sidebar and toolbar through the IUiService setters.
            SideBarManager = SlidePanel;
            DisplayToolBar = DisplayToolbar;
            SourceInitialized += (sender, e) => HwndSource.FromHwnd(new WindowInteropHelper(this).Handle)?.AddHook(WndProc);
        }

        /// <summary>
        /// Window messages 32769 (exit) and 32770 (switch instance type) posted by another start
        /// run their [WindowMessage] action with the message's wParam.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 32769 || msg == 32770)
            {
                MessageItemFactory.CreateMessageItem(msg)?.Execute(wParam.ToInt32());
                handled = true;
            }

            return IntPtr.Zero;
        }

        public ISideBarManageService SideBarManager { get; set; }

        public IDisplayToolBar DisplayToolBar { get; set; }

        public Grid TheMainGrid => MainGrid;

        public void ShowZoomSlider()
        {
            ZoomSlider.Visibility = Visibility.Visible;
        }

        public void HideZoomSlider()
        {
            ZoomSlider.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the focus cursor at the touched point on the element's adorner layer.
        /// </summary>
        public void ShowFocusCursor(FrameworkElement touchTargetElement, Point touchPoint)
        {
            AdornerLayer.GetAdornerLayer(touchTargetElement)?.Add(new FocusAdorner(touchTargetElement, touchPoint));
        }

        public void AppendInfo(string info)
        {
            // Each call adds a leading newline, so the first entry follows a blank line. The text
            // is never trimmed.
            infoBlk.Text = infoBlk.Text + "\n" + info; 
            sc.ScrollToEnd();
        }
    }
}
