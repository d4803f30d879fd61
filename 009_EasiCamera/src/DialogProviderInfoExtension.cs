/*
 * Adds extension methods to IDialogProvider for showing a short message window and for showing or
 * hiding a loading screen. The two public message methods pass the application's main window as
 * owner to one private builder, which differs only in the background used for errors. The
 * loading-screen methods fetch an IECLoadingScreen from the composition container on every call
 * and pass the arguments through to it.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Composition;
using Sytazo.EasiUI.Controls;
using Sytazo.Windows.Notifications;

namespace EasiCamera
{
    public static class DialogProviderInfoExtension
    {
        private static void ShowInfoSmartly(this IDialogProvider provider, string info, Window ownerWindow, bool isErrorInfo)
        {
            // The window is overlaid on a transparent grid over its owner.
            var dialog = new ShowInfoWindow
            {
                Info = info,
                Scene = WindowScene.OverlayWithTransparentGrid
            };

            if (isErrorInfo)
            {
                // Alpha 204 of 255 makes the error background about 80% opaque in a red shade.
                dialog.InfoBackground = new SolidColorBrush(Color.FromArgb(204, 204, 71, 71));
            }

            // Without an owner window, such as before the main window exists, the dialog is built
            // but never shown.
            if (ownerWindow != null)
            {
                dialog.Owner = ownerWindow;
                dialog.Show();
            }
        }

        public static void ShowInfoSmartly(this IDialogProvider provider, string info)
        {
            // Application.Current.MainWindow is read at call time, so the owner is whatever window
            // is the main window at that moment.
            ShowInfoSmartly(provider, info, Application.Current.MainWindow, false);
        }

        public static void ShowErrorSmartly(this IDialogProvider provider, string info)
        {
            ShowInfoSmartly(provider, info, Application.Current.MainWindow, true);
        }


        public static void ShowLoadingScreen(this IDialogProvider dialogProvider, string message, string hint = "",
            Window windowToAttach = null)
        {
            // The loading screen is looked up again on each call; Show and Hide both go to
            // whatever instance the container returns.
            Container.Current.Get<IECLoadingScreen>().Show(message, hint, windowToAttach);
        }

        public static void CloseLoadingScreen(this IDialogProvider dialogProvider)
        {
            Container.Current.Get<IECLoadingScreen>().Hide();
        }
    }
}
