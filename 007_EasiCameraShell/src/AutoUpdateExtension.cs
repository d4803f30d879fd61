/*
 * Creates the auto-update service on attach and subscribes to the app's Ready event through
 * EC.App, which ECApiExtension must set first. When Ready fires, DispatcherTask waits 3000 ms,
 * then Check is handed to Task.Factory.StartNew. Detach stops the service.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using Sytazo.Windows.Threading;
using EasiCamera.Business.Helpers;
using EasiCamera.Business.Services;
using EasiCamera.Communication;
using EasiCamera.Shell.Properties;
using Sytazo;
using Sytazo.Composition;
using Sytazo.Configurations;
using Sytazo.Windows.Notifications;
using EasiCamera.Annotations;
using EasiCamera.Business;
using EasiCamera.Helpers;
using EasiCamera.Shell;


namespace EasiCamera.Shell
{
    public class AutoUpdateExtension : IExtension<App>
    {
        public void Attach(App owner)
        {
            EC.AutoUpdateService = new AutoUpdateService();
            EC.App.Ready += (sender, args) =>
            {
                DispatcherTask.Start(3000, () =>
                {
                    Task.Factory.StartNew(() => { EC.AutoUpdateService.Check(); });
                });
            };
        }

        public void Detach(App owner)
        {
            EC.AutoUpdateService.Stop();
        }
    }
}
