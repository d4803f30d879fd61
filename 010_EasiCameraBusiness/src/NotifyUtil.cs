/*
 * Shows a localized notification with a caption, asking the user to switch to live mode and
 * offering only an OK command.
 */
using Sytazo.Windows.Localization;
using Sytazo.Windows.Notifications;

namespace EasiCamera.Business
{
    public class NotifyUtil
    {
        public static void ShowChangeModeTip()
        {
            EC.CameraNotification.ShowNotificationAsync(Lang.Get("Lang.WirelessTip.ChangeModeToLive"), Lang.Get("Lang.NotiCaption"), true, new IMessageCommand[]
                                                                                                                                          {
                                                                                                                                          MessageCommand.Ok
                                                                                                                                          });
        }
    }
}
