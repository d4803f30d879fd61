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
    /// The about window: the product's picture, name and version, the new version with its update
    /// button, and the update check's message. No links or legal texts here.
    /// </summary>
    public class EasiAboutDialog : Window
    {
        public static readonly DependencyProperty AppImageSourceProperty = DependencyProperty.Register(
            "AppImageSource", typeof(ImageSource), typeof(EasiAboutDialog));

        public static readonly DependencyProperty AppNameProperty = DependencyProperty.Register(
            "AppName", typeof(string), typeof(EasiAboutDialog));

        public static readonly DependencyProperty CurrentVersionProperty = DependencyProperty.Register(
            "CurrentVersion", typeof(string), typeof(EasiAboutDialog));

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
            var image = new Image { Width = 64, Height = 64 };
            image.SetBinding(Image.SourceProperty, OwnBinding(AppImageSourceProperty));
            var update = new Button { Margin = new Thickness(8, 0, 0, 0), Padding = new Thickness(8, 2, 8, 2) };
            update.SetResourceReference(ContentProperty, "Lang.EnvironmentCheck.Update");
            update.Click += (sender, e) => UpdateCalled?.Invoke(this, EventArgs.Empty);
            UpdatePanel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 8, 0, 0) };
            UpdatePanel.Children.Add(Line(NewVersionProperty));
            UpdatePanel.Children.Add(update);
            var panel = new StackPanel { Margin = new Thickness(16) };
            foreach (var element in new UIElement[] { image, Line(AppNameProperty), Line(CurrentVersionProperty), UpdatePanel, Line(CheckMessageProperty) })
            {
                panel.Children.Add(element);
            }
            Content = panel;
        }

        public ImageSource AppImageSource
        {
            get => (ImageSource) GetValue(AppImageSourceProperty);
            set => SetValue(AppImageSourceProperty, value);
        }

        public string AppName
        {
            get => (string) GetValue(AppNameProperty);
            set => SetValue(AppNameProperty, value);
        }

        public string CurrentVersion
        {
            get => (string) GetValue(CurrentVersionProperty);
            set => SetValue(CurrentVersionProperty, value);
        }

        public ImageSource HeaderBackground { get; set; }

        public string LegalNotice { get; set; }

        public string DownloadUrl { get; set; }

        public bool IsContinueEnabled { get; set; }

        public List<Inline> CopyRightInlines { get; set; }

        /// <summary>
        /// The new version and the update button.
        /// </summary>
        protected StackPanel UpdatePanel { get; }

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

        private Binding OwnBinding(DependencyProperty property) =>
            new Binding { Source = this, Path = new PropertyPath(property) };

        private TextBlock Line(DependencyProperty property)
        {
            var text = new TextBlock { Margin = new Thickness(0, 4, 0, 0), TextWrapping = TextWrapping.Wrap };
            text.SetBinding(TextBlock.TextProperty, OwnBinding(property));
            return text;
        }
    }

    /// <summary>
    /// The about window whose update part is shown through the given visibility binding; the
    /// check message tells of a ready update or a bad network, so those two bindings are not used.
    /// </summary>
    public class EasiIwbAboutDialog : EasiAboutDialog
    {
        public EasiIwbAboutDialog(Binding updateVisibility, Binding readyVisibility, Binding badNetworkVisibility)
        {
            UpdatePanel.SetBinding(VisibilityProperty, updateVisibility);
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
