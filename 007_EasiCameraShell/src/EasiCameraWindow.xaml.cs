/*
 * Command handlers for a window template kept in a resource dictionary; the close command is
 * always enabled and closes whichever window hosts the sender.
 */
using System.Windows;
using System.Windows.Input;

namespace EasiCamera.Shell
{
    public partial class EasiCameraWindow : ResourceDictionary
    {
        private void CloseWindow_OnExecute(object sender, ExecutedRoutedEventArgs e)
        {
            Window.GetWindow((DependencyObject)sender)?.Close();
        }

        private void CloseWindow_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
    }
}
