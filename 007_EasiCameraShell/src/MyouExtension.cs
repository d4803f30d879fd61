/*
 * Creates the Myou service, the event reporter and the specific-quantity reporter in EC on attach.
 * App.OnExit removes this extension, and Detach then saves the service's cache file tagged
 * app_close.
 */
using System.ServiceModel;
using Sytazo.Windows.Threading;
using EasiCamera.Shell.Properties;
using Sytazo;
using Sytazo.Configurations;
using Sytazo.Windows.Notifications;
using EasiCamera.Annotations;
using EasiCamera.Business.Services;
using EasiCamera.Helpers;

namespace EasiCamera.Shell
{
    public class MyouExtension : IExtension<App>
    {
        public void Attach(App owner)
        {
            EC.MyouService = new MyouService();
            EC.EventReporter = EasiNoteEventReporterBuilder.GetEasiCameraEventReporter();
            EC.SpecificQuantityReporter = new SpecificQuantityReporter();
        }

        public void Detach(App owner)
        {
            EC.MyouService.SaveCacheFile("app_close");
        }
    }
}
