// Stand-in for the maker's content dialog (Sytazo.Windows.Notifications.ContentDialog): only the members EasiCamera calls; a plain WPF window.
using System.Threading.Tasks;
using System.Windows;

namespace Sytazo.Windows.Notifications
{
    /// <summary>
    /// A dialog window over its owner; ShowAsync's task ends when it is hidden or closed.
    /// </summary>
    public class ContentDialog : Window
    {
        private TaskCompletionSource<bool> _shown;

        public ContentDialog()
        {
            IsVisibleChanged += (sender, e) =>
            {
                if (!IsVisible)
                {
                    _shown?.TrySetResult(true);
                }
            };
        }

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
    }
}
