using System.ServiceModel;
using Sytazo.Core.ServiceModelExtensions;
using Sytazo.Windows.Threading;
using EasiCamera.Api;
using EasiCamera.Business.Helpers;
using EasiCamera.Business.Services;
using EasiCamera.Communication;
using EasiCamera.Shell.Properties;
using Sytazo;
using Sytazo.Communication.Message;
using Sytazo.Communication.Message.SuperMessage.DataBag;
using Sytazo.Composition;
using Sytazo.Configurations;
using Sytazo.Core.Reflection.TypeNameBuilders;
using Sytazo.Windows.Notifications;
using EasiCamera.Annotations;
using EasiCamera.Business;
using EasiCamera.Business.EventReport;
using EasiCamera.Contract;
using EasiCamera.Helpers;
using EasiNote.Locator;
using EasiCamera.Shell;


namespace EasiCamera.Shell
{
    /// <summary>
    /// Only sets EC.ImageEnhanceService; if this throws, the failure is logged and startup
    /// continues with the service unset.
    /// </summary>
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
