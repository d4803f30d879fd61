/*
 * Builds the application's About dialog and keeps its update status live while it is open.
 * GetIwbAboutDialog binds the dialog's update-related visibility, version and message properties
 * to the shared UpdateDialogViewModel.Instance. It also wires the dialog's update button to a
 * confirmation prompt. A single static DispatcherTimer, shared by every dialog this class creates,
 * is started when a dialog loads and stopped when it closes. While it runs, each tick re-triggers
 * an update check on a worker thread until the service reports a ready update or has no new
 * version.
 */
using System;
using System.Threading.Tasks;
using Sytazo.EasiUI;
using Sytazo.EasiUI.Controls;
using Sytazo.Windows.Localization;
using Sytazo.Windows.Notifications;
using Sytazo.Windows.Threading;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using EasiCamera.Business.Services;
using Action = System.Action;

namespace EasiCamera.UI
{
    public static class AboutDialogProvider
    {
        /// <summary>
        /// Polling period of the update check while an About dialog is open.
        /// </summary>
        private static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(1);
        /// <summary>
        /// One timer for the whole process; a DispatcherTimer ties itself to the dispatcher of the
        /// thread that creates it, so this class must first be touched on the UI thread.
        /// </summary>
        private static readonly DispatcherTimer CheckTimer = new DispatcherTimer { Interval = CheckInterval };

        static AboutDialogProvider()
        {
            // Each tick decides whether to keep polling. A pending version keeps the timer going,
            // while a missing version or a ready update stops it.
            CheckTimer.Tick += (s, e) =>
            {
                var newVersion = EC.AutoUpdateService.NewVersion;
                // new Version() is 0.0, so a null or 0.0 version both mean nothing newer is known
                // and the timer stops.
                if (newVersion != null && newVersion != new Version())
                {
                    // The check runs on the thread pool to keep the UI dispatcher free; the cast
                    // yields null, and nothing runs, when the service is not the concrete
                    // AutoUpdateService.
                    Task.Run(new Action(() =>
                    {
                        ((EC.AutoUpdateService) as AutoUpdateService)?.CheckFromEasiUpdate();
                    }));
                }
                else
                {
                    CheckTimer.Stop();
                }
                // Evaluated after the branch above, so a ready update stops polling even when a
                // new version is still reported.
                if (EC.AutoUpdateService.IsUpdateReady)
                {
                    CheckTimer.Stop();
                }
            };
        }

        public static EasiIwbAboutDialog GetIwbAboutDialog()
        {
            // With no preview camera, the MCU suffix is simply left off.
            var camera = EC.CameraApi.DeviceViewModel.MainPreViewElement?.Camera;
            var hasMcuVersion = false;
            if (camera != null)
            {
                // Only the two visualizer camera types report an MCU version, which is appended to
                // the displayed version.
                hasMcuVersion = CameraExtension.IsSpecificVelsatecCamera(camera, VelsatecCameraType.Visualizer) ||
                                CameraExtension.IsSpecificVelsatecCamera(camera, VelsatecCameraType.VisualizerPro);
            }

            // The three bindings convert the view model's HasUpdate, IsUpdateReady and
            // IsBadNetwork flags to Visible when true and Collapsed when false.
            var aboutDialog = new EasiIwbAboutDialog(
                new Binding
                {
                    Source = UpdateDialogViewModel.Instance,
                    Path = new PropertyPath("HasUpdate"),
                    Converter = new BooleanToVisibilityConverter()
                },
                new Binding
                {
                    Source = UpdateDialogViewModel.Instance,
                    Path = new PropertyPath("IsUpdateReady"),
                    Converter = new BooleanToVisibilityConverter()
                },
                new Binding
                {
                    Source = UpdateDialogViewModel.Instance,
                    Path = new PropertyPath("IsBadNetwork"),
                    Converter = new BooleanToVisibilityConverter()
                })
            {
                // FindResource throws when the key is absent; a resource of the wrong type becomes
                // null through the cast.
                AppImageSource = Application.Current.FindResource("Image.CameraIcon") as ImageSource,
                AppName = EC.Info.ProductName,
                CurrentVersion = EC.Info.Version + (hasMcuVersion
                    ? " (" + EC.CameraApi.CurrentCameraController.HidComponent.McuVersion + ")"
                    : string.Empty),
                HeaderBackground = Application.Current.FindResource("Image.UpdateBackground") as ImageSource,
                LegalNotice = "http://e.velsatec.com/license/EasiCamera/lang/CN",
                DownloadUrl = "http://e.velsatec.com/product/EasiCamera",
                Owner = Application.Current.MainWindow,
                Height = 275,
                Width = 400,
                IsContinueEnabled = true,
                CopyRightInlines = new List<Inline>
                {
                    new Run($"Copyright © 2011-{DateTime.Now.Year} Guangzhou Midaro.")
                }
            };

            // Bound rather than copied so the dialog follows later changes to the view model's
            // NewVersion and Message.
            aboutDialog.SetBinding(EasiAboutDialog.NewVersionProperty, new Binding("NewVersion")
            {
                Source = UpdateDialogViewModel.Instance
            });
            aboutDialog.SetBinding(EasiAboutDialog.CheckMessageProperty, new Binding("Message")
            {
                Source = UpdateDialogViewModel.Instance
            });
            // The update button hides the dialog, asks for confirmation over the main window, and
            // runs the update only on a positive answer, reporting each choice as an event.
            aboutDialog.UpdateCalled += async (s, e) =>
            {
                if (aboutDialog.IsVisible)
                {
                    // Hide does not raise Closed, so the polling timer keeps running while the
                    // prompt is up.
                    aboutDialog.Hide();
                }

                EC.EventReporter.ReportEvent("Em_Update_UpdateNow");

                // The negative command is the default, so accepting the default choice cancels the
                // update.
                var messageBoxData = await EC.Notification.ShowAsync(new MessageDialog(
                    data: Lang.Get("Lang.Update.ToUpdateNotice"),
                    title: Lang.Get("Lang.NoticeTitle"))
                {
                    Commands = new IMessageCommand[]
                    {
                        new MessageCommand(MessageResult.Positive),
                        new MessageCommand(MessageResult.Negative) {IsDefault = true}
                    },
                    OwnerWindow = Application.Current.MainWindow
                });

                if (messageBoxData.Result == MessageResult.Positive)
                {
                    // The command is taken from the same shared view model the bindings use.
                    ECCommands.ExecuteCommand(UpdateDialogViewModel.Instance.Update);
                    EC.EventReporter.ReportEvent("Em_Update_ConfirmUpdate");
                }
                else
                {
                    EC.EventReporter.ReportEvent("Em_Update_CancelUpdate");
                }
            };
            // Polling starts only once the dialog is actually shown.
            aboutDialog.Loaded += (s, e) =>
            {
                CheckTimer.Start();
            };
            // Closing any dialog stops the shared timer.
            aboutDialog.Closed += (s, e) =>
            {
                CheckTimer.Stop();
            };
            return aboutDialog;
        }
    }
}
