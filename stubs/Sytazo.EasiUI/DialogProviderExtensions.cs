// Stand-in for the maker's dialog service (Sytazo.Windows.Notifications): shows the dialogs as plain WPF and Windows dialogs.
using System.Threading.Tasks;
using System.Windows;
using Sytazo.EasiUI.Controls;

namespace Sytazo.Windows.Notifications
{
    /// <summary>
    /// The message box is awaited, the info window opens without waiting, and the file and folder
    /// pickers block, copy the picked path back into the dialog object even on cancel, and give
    /// Positive only on confirmation.
    /// </summary>
    public static class DialogProviderExtensions
    {
        /// <summary>
        /// Shows the message box; the answer is the command clicked, or the dialog's default command
        /// (IsDefault) when it was closed without a button.
        /// </summary>
        public static async Task<IMessageCommand> ShowAsync(this IDialogProvider provider, MessageDialog dialog)
        {
            var box = new EasiMessageBox(dialog);
            await box.ShowAsync();
            return box.Result;
        }

        public static void ShowInfo(this IDialogProvider provider, string info)
        {
            new ShowInfoWindow { Info = info, Owner = Application.Current?.MainWindow }.Show();
        }

        public static MessageResult ShowFileDialog(this IDialogProvider provider, FileDialog dialog)
        {
            Microsoft.Win32.FileDialog window = dialog.Type == FileDialogType.Save
                ? new Microsoft.Win32.SaveFileDialog()
                : (Microsoft.Win32.FileDialog)new Microsoft.Win32.OpenFileDialog();
            window.Title = dialog.Title;
            window.DefaultExt = dialog.DefaultExt;
            window.AddExtension = dialog.AddExtension;
            window.Filter = dialog.Filter;
            window.FileName = dialog.FileName;
            var positive = window.ShowDialog() == true;
            dialog.FileName = window.FileName;
            return positive ? MessageResult.Positive : MessageResult.Negative;
        }

        public static MessageResult ShowFolderDialog(this IDialogProvider provider, FolderDialog dialog)
        {
            using (var window = new System.Windows.Forms.FolderBrowserDialog { Description = dialog.Description, SelectedPath = dialog.SelectedPath ?? string.Empty })
            {
                var positive = window.ShowDialog() == System.Windows.Forms.DialogResult.OK;
                dialog.SelectedPath = window.SelectedPath;
                return positive ? MessageResult.Positive : MessageResult.Negative;
            }
        }
    }
}
