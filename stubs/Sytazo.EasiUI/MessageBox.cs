// Stand-in for the maker's EasiUI controls (Sytazo.EasiUI.Controls): only the members EasiCamera calls; plain WPF windows.
// A message box closed without a button answers its default command.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Windows.Notifications;

namespace Sytazo.EasiUI.Controls
{
    /// <summary>
    /// What a message box shows: its content, title, buttons and owner.
    /// </summary>
    public class MessageDialog
    {
        public MessageDialog(object data, string title)
        {
            Content = data;
            Title = title;
        }

        public object Content { get; }

        public string Title { get; }

        public IEnumerable<IMessageCommand> Commands { get; set; }

        public Window OwnerWindow { get; set; }
    }

    /// <summary>
    /// A window with the dialog's content and one button per command; Result is the command
    /// clicked, or the default command (IsDefault) when it was closed without a button.
    /// </summary>
    public class EasiMessageBox : Window
    {
        private readonly TaskCompletionSource<bool> _shown = new TaskCompletionSource<bool>();

        public EasiMessageBox(MessageDialog dialog)
        {
            Title = dialog.Title;
            Owner = dialog.OwnerWindow;
            SizeToContent = SizeToContent.WidthAndHeight;
            Result = dialog.Commands?.OfType<MessageCommand>().FirstOrDefault(command => command.IsDefault);
            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (var command in dialog.Commands ?? Enumerable.Empty<IMessageCommand>())
            {
                var button = new Button { Content = command.ToString() };
                button.Click += (sender, args) =>
                {
                    Result = command;
                    Close();
                };
                buttons.Children.Add(button);
            }
            Content = new StackPanel { Children = { new ContentControl { Content = dialog.Content }, buttons } };
            Closed += (sender, args) => _shown.TrySetResult(true);
            IsVisibleChanged += (sender, args) =>
            {
                if (!IsVisible)
                {
                    _shown.TrySetResult(true);
                }
            };
        }

        public IMessageCommand Result { get; private set; }

        /// <summary>
        /// Shows the box; the task ends when it is hidden or closed.
        /// </summary>
        public Task ShowAsync()
        {
            Show();
            return _shown.Task;
        }
    }

    public enum WindowScene
    {
        OverlayWithTransparentGrid
    }

    /// <summary>
    /// A small window that shows one line of information.
    /// </summary>
    public class ShowInfoWindow : Window
    {
        public string Info
        {
            get => Content as string;
            set => Content = value;
        }

        public WindowScene Scene { get; set; }

        public Brush InfoBackground
        {
            get => Background;
            set => Background = value;
        }
    }
}
