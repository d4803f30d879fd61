using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace EasiCamera.UI
{
    /// <summary>
    /// Popup of the toolbar; an auto-closing one closes itself at the next press in the main
    /// window, so PopupHelper leaves it alone.
    /// </summary>
    public class PopupEx : Popup
    {
        public PopupEx()
            : this(false)
        {
        }

        public PopupEx(bool isAutoClose)
        {
            if (isAutoClose)
            {
                Opened += (sender, e) => Application.Current.MainWindow.PreviewMouseDown += MainWindow_PreviewMouseDown;
                Closed += (sender, e) => Application.Current.MainWindow.PreviewMouseDown -= MainWindow_PreviewMouseDown;
            }
        }

        private void MainWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            IsOpen = false;
        }
    }
}
