/*
 * Builds the core services on attach and stores each in EC, then makes sure a guardian process
 * runs from this install. EC.Info, set earlier by LogExtension, supplies the product family and
 * name for EC.Path. EC.Path then supplies the configuration folder and startup path used below.
 * EC.App is read from the container that App.InitContainer filled. App attaches this extension
 * through ShutDownWhenFail, so an exception here ends startup.
 */
using System;
using System.ServiceModel;
using Sytazo.Windows.Threading;
using EasiCamera.Business.Helpers;
using EasiCamera.Business.Services;
using EasiCamera.Communication;
using EasiCamera.Shell.Properties;
using Sytazo;
using Sytazo.Composition;
using Sytazo.Configurations;
using Sytazo.Configurations.Core;
using Sytazo.IO;
using Sytazo.Windows.Notifications;
using EasiCamera.Annotations;
using EasiCamera.Business;
using EasiCamera.Helpers;
using EasiCamera.Shell;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace EasiCamera.Shell
{
    public class ECApiExtension : IExtension<App>
    {
        public void Attach(App owner)
        {
            EC.BoardApi = new EasiCameraBoardService();
            EC.Account = new Business.Login.AccountInfo();
            EC.App = Container.Current.Get<IAppLifeCycle>();
            EC.Path = new AppPath(EC.Info["ProductFamily"], EC.Info.ProductName);
            DialogService.Current = new Sytazo.EasiUI.Controls.EasiDialogProvider();
            EC.Notification = DialogService.Current;
            EC.CameraNotification = new CameraNotification();
            EC.AppConfig = new AppConfigService();
            // The app configurator is loaded from Configs.coin in the configuration folder.
            EC.AppConfigurator = ConfigurationFactory.FromFile(Path.Combine(EC.Path.ConfigurationFolder, "Configs.coin")).CreateAppConfigurator();
            EC.UndoRedo = new EasiCameraUndoRedoProvider();
            EC.FileService = new FileService();
            EC.ContrastViewService = new ContrastViewService();
            StartGuardian();
        }

        public void Detach(App owner)
        {
        }

        /// <summary>
        /// If no running EasiCameraGuardian process has an executable path equal, ignoring case, to
        /// the one in the startup folder, all of them are killed and a new one is started from
        /// there. If one already matches, nothing changes. Any error is logged as a warning and
        /// ignored.
        /// </summary>
        private void StartGuardian()
        {
            try
            {
                string guardian = Path.Combine(EC.Path.ApplicationStartupPath, @"EasiCameraGuardian.exe");
                var guardians = Process.GetProcessesByName("EasiCameraGuardian");
                if (!guardians.Any(x => string.Equals(GetProcessPath(x), guardian, StringComparison.OrdinalIgnoreCase)))
                {
                    foreach (var process in guardians)
                    {
                        process.Kill();
                    }
                    Process.Start(guardian);
                }
            }
            catch (Exception e)
            {
                Log.Warn(e);
            }
        }

        /// <summary>
        /// Reading MainModule can throw for processes this one cannot inspect; null is returned
        /// then, which never equals the guardian path.
        /// </summary>
        private static string GetProcessPath(Process process)
        {
            try
            {
                return process.MainModule?.FileName;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
