/*
 * Handles window message key 32770, which requests a switch to another instance type. It brings
 * the main window to the front. Then, if this instance has no prompt open, it asks the user to
 * confirm, and on a positive answer it sets the new type and IsEn5Instance.
 */
using Sytazo.IO;
using System.Windows;
using System.Windows.Interop;

namespace EasiCamera
{
    using Sytazo.Windows.Localization;
    using Sytazo.Windows.Notifications;
    using EasiCamera.Helpers;

    [WindowMessage(FunctionKey = 32770)]
    public sealed class SwitchInstanceTypeMessage : IWindowMessageAction
    {
         /// <summary>
         /// True while this instance waits on a confirmation, so a repeated message only refocuses
         /// the window.
         /// </summary>
         private bool _messageBoxPrompted;
        /// <summary>
        /// async void: the caller gets control back at the first await, and no result or exception
        /// reaches it.
        /// </summary>
        public async void Execute(int param)
        {
            Log.Info($@"switchInstanceTypeMsg received with param: {param}");
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Activate();
                Application.Current.MainWindow.WindowState = WindowState.Maximized;
                Win32.SetForegroundWindow(new WindowInteropHelper(Application.Current.MainWindow).Handle);
            }

            if (_messageBoxPrompted == false)
            {
                _messageBoxPrompted = true;
                ECCommands.ExecuteCommand(ECCommands.MaximizeWindow);
                WindowHelper.CloseModalWindows();
                var type = (InstanceType)param;
                Log.Info($@"type:{type},CurrentType{EC.AppConfig.CurrentAppType}");
                if (type == InstanceType.Default)
                {
                    // A Default request prompts only when the current type differs; a null current
                    // type also counts as different, since ?.Type yields null.
                    if (EC.AppConfig.CurrentAppType?.Type != type)
                    {
                        var messageResult = EC.CameraNotification.ShowNotificationAsync(
                            Lang.Get("Lang.Info.CallFromDefault"),
                            Lang.Get("Lang.NotiCaption"),
                            true,
                            MessageCommand.Yes, MessageCommand.No);

                        await messageResult;

                        // On a positive answer, IsEn5Instance is cleared and a fresh Default
                        // instance item replaces the current type.
                        if (messageResult.Result.Result == MessageResult.Positive)
                        {
                            EC.App.IsEn5Instance = false;
                            EC.AppConfig.CurrentAppType =
                                InstanceTypes.CreateInstanceItem(type);
                        }
                    }
                }
                else
                {
                    // A non-default request prompts only when the current type is Default; a null
                    // or other non-default current type leads to no prompt and no change.
                    if (EC.AppConfig.CurrentAppType?.Type == InstanceType.Default)
                    {
                        var messageResult = EC.CameraNotification.ShowNotificationAsync(Lang.Get("Lang.Info.CallFromOther"),
                    Lang.Get("Lang.NotiCaption"),
                    true,
                    MessageCommand.Yes, MessageCommand.No);

                        await messageResult;

                        if (messageResult.Result.Result == MessageResult.Positive)
                        {
                            EC.App.IsEn5Instance = true;
                            EC.AppConfig.CurrentAppType =
                                InstanceTypes.CreateInstanceItem(type);
                        }
                    }
                }
                // Cleared after both branches so the next message can prompt again.
                _messageBoxPrompted = false;
            }
        }
        
    }
}
