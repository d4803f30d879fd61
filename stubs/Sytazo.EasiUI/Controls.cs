// Stand-in for the maker's EasiUI controls (Sytazo.EasiUI.Controls, Sytazo.EasiUI): only the members EasiCamera calls; plain WPF.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace Sytazo.EasiUI.Controls
{
    /// <summary>
    /// The about window: product, version, links and the new version's state.
    /// </summary>
    public class EasiAboutDialog : Window
    {
        public static readonly DependencyProperty NewVersionProperty = DependencyProperty.Register(
            "NewVersion", typeof(string), typeof(EasiAboutDialog));

        public static readonly DependencyProperty CheckMessageProperty = DependencyProperty.Register(
            "CheckMessage", typeof(string), typeof(EasiAboutDialog));

        private TaskCompletionSource<bool> _shown;

        public EasiAboutDialog()
        {
            IsVisibleChanged += (sender, e) =>
            {
                if (!IsVisible)
                {
                    _shown?.TrySetResult(true);
                }
            };
        }

        public ImageSource AppImageSource { get; set; }

        public string AppName { get; set; }

        public string CurrentVersion { get; set; }

        public ImageSource HeaderBackground { get; set; }

        public string LegalNotice { get; set; }

        public string DownloadUrl { get; set; }

        public bool IsContinueEnabled { get; set; }

        public List<Inline> CopyRightInlines { get; set; }

        /// <summary>
        /// Raised when the user asks to update.
        /// </summary>
        public event EventHandler UpdateCalled;

        /// <summary>
        /// Shows the window; the task ends when it is hidden or closed.
        /// </summary>
        public Task ShowAsync()
        {
            _shown = new TaskCompletionSource<bool>();
            Show();
            return _shown.Task;
        }
    }

    /// <summary>
    /// The about window whose update, ready and bad-network parts are shown through the given
    /// visibility bindings.
    /// </summary>
    public class EasiIwbAboutDialog : EasiAboutDialog
    {
        public EasiIwbAboutDialog(Binding updateVisibility, Binding readyVisibility, Binding badNetworkVisibility)
        {
        }
    }

    /// <summary>
    /// Message box content: an icon and lines of text.
    /// </summary>
    public class IconNotificationContent : ContentControl
    {
        public IconNotificationContent(string icon, string title, string message, string detail, Binding binding)
        {
            Content = new TextBlock { Text = string.Join(Environment.NewLine, title, message, detail).Trim() };
        }
    }

    /// <summary>
    /// The spinning busy sign; this stand-in does not spin.
    /// </summary>
    public class ChrysanthemumLoading : Control
    {
        public Brush ForegroundBrush { get; set; }
    }
}

namespace Sytazo.EasiUI
{
    public static class PopupPlacement
    {
        /// <summary>
        /// Places a popup centred above its target, moved by the offsets.
        /// </summary>
        public static CustomPopupPlacementCallback TopCenter(Popup popup, double offsetX, double offsetY)
        {
            return (popupSize, targetSize, offset) => new[]
            {
                new CustomPopupPlacement(new Point((targetSize.Width - popupSize.Width) / 2 + offsetX,
                    -popupSize.Height + offsetY), PopupPrimaryAxis.Horizontal)
            };
        }
    }
}
