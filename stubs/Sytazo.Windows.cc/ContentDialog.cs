// Stand-in for the maker's content dialog (Sytazo.Windows.Notifications.ContentDialog): only the members EasiCamera calls; a plain WPF window.
// The dialog is hidden, never closed, by its users: a close the user asks for (the title bar's X, Alt+F4) hides it too,
// each hide raises the dialog's Closed, and a dialog shown again is loaded again with its content.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace Sytazo.Windows.Notifications
{
    /// <summary>
    /// A dialog window over its owner; ShowAsync's task ends when it is hidden or closed.
    /// </summary>
    public class ContentDialog : Window
    {
        private const int WmSysCommand = 0x0112;
        private const int ScClose = 0xF060;

        private TaskCompletionSource<bool> _shown;

        /// <summary>
        /// The content, taken out of the window while it is hidden (so it is unloaded) and put back
        /// when the dialog is shown again (so it is loaded again).
        /// </summary>
        private object _hiddenContent;

        private bool _isHidden;

        public ContentDialog()
        {
            IsVisibleChanged += (sender, e) =>
            {
                if (IsVisible)
                {
                    if (_isHidden)
                    {
                        _isHidden = false;
                        Content = _hiddenContent;
                        _hiddenContent = null;
                        RaiseEvent(new RoutedEventArgs(LoadedEvent, this));
                    }
                    return;
                }
                // A window that closes stays Visible; one that is hidden does not.
                if (Visibility != Visibility.Visible)
                {
                    _isHidden = true;
                    _hiddenContent = Content;
                    Content = null;
                    Closed?.Invoke(this, EventArgs.Empty);
                }
                _shown?.TrySetResult(true);
            };
        }

        /// <summary>
        /// Raised each time the dialog is hidden.
        /// </summary>
        public new event EventHandler Closed;

        public Task ShowAsync()
        {
            _shown = new TaskCompletionSource<bool>();
            Show();
            return _shown.Task;
        }

        public Task HideAsync()
        {
            Hide();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The dialog window that holds the element, or null.
        /// </summary>
        public static ContentDialog GetDialog(DependencyObject element)
        {
            return GetWindow(element) as ContentDialog;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle)?.AddHook(HideOnUserClose);
        }

        /// <summary>
        /// The system's close command, which the user gives, hides the dialog; the application's
        /// shutdown still closes it.
        /// </summary>
        private IntPtr HideOnUserClose(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WmSysCommand && (wParam.ToInt64() & 0xFFF0) == ScClose)
            {
                handled = true;
                Hide();
            }
            return IntPtr.Zero;
        }
    }
}
