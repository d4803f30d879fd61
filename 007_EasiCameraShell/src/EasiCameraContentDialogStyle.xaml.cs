/*
 * Code-behind for a resource dictionary whose handlers each close the ContentDialog containing the
 * event source. The CloseDialog command, a close-button click and a mouse-down on the back element
 * all call CloseDialog. It looks up the dialog from the sender with ContentDialog.GetDialog and
 * hides it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Windows.Notifications;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;

namespace EasiCamera.Shell
{
    /// <summary>
    /// EasiCameraContentDialogStyle.xaml 的交互逻辑
    /// </summary>
    public partial class EasiCameraContentDialogStyle : ResourceDictionary
    {
        public EasiCameraContentDialogStyle()
        {
        }

        private void CloseDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CloseDialog(sender);
        }

        private void CloseDialog_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The close command is always enabled, whatever the dialog state.
            e.CanExecute = true;
        }

        private void CloseDialog(object sender)
        {
            var dialog = ContentDialog.GetDialog(sender as DependencyObject);
            dialog.Hide();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog(sender);
        }

        private void Back_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CloseDialog(sender);
        }
    }
}
