/*
 * Shows a modal message box and returns the command the user picked. The class keeps only the most
 * recent box in a field, and hides any box still visible before opening the next, so at most one
 * of its boxes is shown at a time.
 */
using System.Threading.Tasks;
using System.Windows;
using Sytazo.Windows;
using Sytazo.Windows.Notifications;
using Sytazo.EasiUI.Controls;

namespace EasiCamera {
    public class CameraNotification:INotification {
        private EasiMessageBox _messageBox;

        /// <summary>
        /// 显示通知弹窗
        /// </summary>
        public async Task<IMessageCommand> ShowNotificationAsync(string content, string title, bool needTopMost,
            params IMessageCommand[] messageCommands) {
            // Hiding the previous box lets a newer notification replace an unanswered one.
            if (_messageBox != null && _messageBox.IsVisible)
                _messageBox.Hide();

            // When needTopMost is true the dialog is owned by the application's main window;
            // otherwise it has no owner.
            _messageBox = new EasiMessageBox(new MessageDialog(content,title) {
                Commands = messageCommands,
                OwnerWindow = needTopMost ? Application.Current.MainWindow : null
            });

            await _messageBox.ShowAsync();
            // Result is read only after ShowAsync completes, so it holds the command the user
            // chose in this dialog.
            return _messageBox.Result;
        }

        /// <summary>
        /// 显示通知弹窗
        /// </summary>
        public async Task<IMessageCommand> ShowNotificationAsync(string content, string title, Window ownerWindow,
            params IMessageCommand[] messageCommands) {
            if (_messageBox != null && _messageBox.IsVisible)
                _messageBox.Hide();

            _messageBox = new EasiMessageBox( new MessageDialog(content, title) {
                Commands = messageCommands,
                OwnerWindow = ownerWindow
            });
            await _messageBox.ShowAsync();
            return _messageBox.Result;
        }
    }
}
