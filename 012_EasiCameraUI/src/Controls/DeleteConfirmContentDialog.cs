using System.Windows;
using System.Windows.Controls;
using Sytazo.Windows.Localization;
using Sytazo.Windows.Notifications;

namespace EasiCamera.UI.Controls
{
    /// <summary>
    /// Asks before the selected files are deleted; Result is true when the user agrees.
    /// </summary>
    public class DeleteConfirmContentDialog : ContentDialog
    {
        public DeleteConfirmContentDialog()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            var yes = new Button { Content = Lang.Get("Lang.Windows.Yes"), Margin = new Thickness(0, 0, 8, 0) };
            yes.Click += (sender, e) =>
            {
                Result = true;
                Hide();
            };
            var no = new Button { Content = Lang.Get("Lang.Windows.No") };
            no.Click += (sender, e) => Hide();
            Content = new StackPanel
            {
                Margin = new Thickness(16),
                Children =
                {
                    new TextBlock { Text = Lang.Get("Lang.EasiExplorer.DeleteConfirm"), Margin = new Thickness(0, 0, 0, 12) },
                    new StackPanel { Orientation = Orientation.Horizontal, Children = { yes, no } }
                }
            };
        }

        public bool Result { get; private set; }
    }
}
