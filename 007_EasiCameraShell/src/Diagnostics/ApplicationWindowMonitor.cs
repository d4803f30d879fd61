/*
 * Tracks which application window is active and raises CurrentWindowChanged with the old and new
 * window when that changes. It passes control between two handlers. The current window carries a
 * Deactivated hook. When that hook fires, every window gets an Activated hook instead. The first
 * activation then finds the active window, removes all Activated hooks and puts the Deactivated
 * hook back on that window. The static constructor starts from the main window, so
 * Application.Current.MainWindow must be set before the class is first used.
 */
using System;
using System.Linq;
using System.Windows;
using Sytazo.Linq;

namespace EasiCamera.Shell.Diagnostics
{
    public static class ApplicationWindowMonitor
    {
        private static Window _currentWindow;

        static ApplicationWindowMonitor()
        {
            _currentWindow = Application.Current.MainWindow;
            _currentWindow.Deactivated += Window_Deactivated;
            OnCurrentWindowChanged(null, _currentWindow);
        }

        private static void Window_Activated(object sender, EventArgs e)
        {
            Window activeWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
            Application.Current.Windows.OfType<Window>().ForEach(window =>
            {
                window.Activated -= Window_Activated;
            });
            if (activeWindow != null)
            {
                activeWindow.Deactivated -= Window_Deactivated;
                if (!Equals(_currentWindow, activeWindow))
                {
                    OnCurrentWindowChanged(_currentWindow, activeWindow);
                    _currentWindow = activeWindow;
                }
                _currentWindow.Deactivated += Window_Deactivated;
            }
        }

        private static void Window_Deactivated(object sender, EventArgs e)
        {
            Application.Current.Windows.OfType<Window>().ForEach(window =>
            {
                window.Deactivated -= Window_Deactivated;
                // Removing before adding leaves each window with at most one Activated hook, even
                // when deactivation fires repeatedly.
                window.Activated -= Window_Activated;
                window.Activated += Window_Activated;
            });
        }

        public static event EventHandler<ValueChangeEventArgs<Window>> CurrentWindowChanged;

        private static void OnCurrentWindowChanged(Window oldWindow, Window newWindow)
        {
            EventHandler<ValueChangeEventArgs<Window>> handler = CurrentWindowChanged;
            handler?.Invoke(null, new ValueChangeEventArgs<Window>(oldWindow, newWindow));
        }
    }
}
