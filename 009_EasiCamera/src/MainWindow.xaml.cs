using EasiCamera.Util;
using System.Collections.Concurrent;
using System.Windows;
using Application = System.Windows.Application;
using Window = System.Windows.Window;

namespace EasiCamera
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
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
