using EasiCamera.Util;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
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
        }

        public ISideBarManageService SideBarManager { get; set; }

        public IDisplayToolBar DisplayToolBar { get; set; }

        public Grid TheMainGrid => MainGrid;

        /// <summary>
        /// This window hosts no zoom slider and no focus cursor, so these show nothing.
        /// </summary>
        public void ShowZoomSlider()
        {
        }

        public void HideZoomSlider()
        {
        }

        public void ShowFocusCursor(FrameworkElement touchTargetElement, Point touchPoint)
        {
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
