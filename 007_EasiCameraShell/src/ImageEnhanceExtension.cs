/*
 * Creates the image enhancement service and stores it in EC.ImageEnhanceService when attached;
 * detaching does nothing, so the service stays in place.
 */
using System.ServiceModel;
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
    public class ImageEnhanceExtension : IExtension<App>
    {
        public void Attach(App owner)
        {
            EC.ImageEnhanceService = new ImageEnhanceService();
        }

        public void Detach(App owner)
        {
        }
    }
}
