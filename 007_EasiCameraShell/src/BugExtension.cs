/*
 * On attach, creates a temporary WPF RadioButton and sets IsChecked to true only when the designer
 * reports design mode for it; nothing is kept, and Detach does nothing. Constructing the control
 * also runs RadioButton's static initialization at this point in startup.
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
    internal class BugExtension : IExtension<App>
    {
        public void Attach(App owner)
        {
            HandleRadioButtonBug();
        }

        public void Detach(App owner)
        {
        }

        private static void HandleRadioButtonBug()
        {
            System.Windows.Controls.RadioButton rb = new System.Windows.Controls.RadioButton();

            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(rb))
            {
                rb.IsChecked = true;
            }
        }
    }
}
