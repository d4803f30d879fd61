/*
 * Shows a notification with optional commands and completes with an IMessageCommand; one overload
 * asks for topmost display and the other attaches to an owner window.
 */
using Sytazo.Windows.Notifications;
using System.Threading.Tasks;
using System.Windows;

namespace EasiCamera
{
    public interface INotification
    {
        Task<IMessageCommand> ShowNotificationAsync(string content, string title, bool needTopMost, 
            params IMessageCommand[] messageCommands);

        Task<IMessageCommand> ShowNotificationAsync(string content, string title, Window ownerWindow, 
            params IMessageCommand[] messageCommands);
    }
}
