/*
 * Creates the communication service and stores it in EC.Communication when attached; on detach it
 * closes that service's camera message server, so Attach must have run first.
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
    public class CommunicationExtension : IExtension<App>
    {
        public void Attach(App owner)
        {
            EC.Communication = new CommunicationService();
        }

        public void Detach(App owner)
        {
            //Stop the camera message server.
            EC.Communication.CloseCameraServer();
        }
    }
}
