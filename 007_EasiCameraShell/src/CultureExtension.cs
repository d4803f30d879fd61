/*
 * Initializes culture on attach through CultureUtils.InitCulture; Detach does nothing. The class
 * also holds a map from LCID strings to language names and two private helpers. One sets the
 * default language to en and the current one to zh-CHS; the other registers handlers for missing
 * localization keys.
 */
using System.Collections.Generic;
using System.Globalization;
using System.ServiceModel;
using Sytazo.Windows.Localization;
using Sytazo.Windows.Threading;
using EasiCamera.Shell.Localizations;
using EasiCamera.Shell.Properties;
using Sytazo;
using Sytazo.Composition;
using Sytazo.Configurations;
using Sytazo.Windows.Notifications;
using EasiCamera.Annotations;
using EasiCamera.Business;
using EasiCamera.Business.Helpers;
using EasiCamera.Business.Services;
using EasiCamera.Communication;
using EasiCamera.Helpers;
using EasiCamera.Shell;


namespace EasiCamera.Shell
{
    public class CultureExtension : IExtension<App>
    {

        /// <summary>
        /// Keys are LCIDs as decimal strings, e.g. "1033" maps to "en" and "2052" to "zh-CHS".
        /// </summary>
        private static readonly Dictionary<string, string> LcidMap = new Dictionary<string, string>()
        {
            ["1033"] = "en",
            ["2052"] = "zh-CHS",
        };

        public void Attach(App owner)
        {
            CultureUtils.InitCulture();
        }

        #region MSSD

        private void ConfigLanguage()
        {
            string currentLanguage = "zh-CHS";
            try
            {
            }
            finally
            {
                Lang.Default = new CultureInfo("en");
                Lang.Current = new CultureInfo(currentLanguage);
            }
        }
        #endregion

        [System.Diagnostics.DebuggerStepThrough]
        private void HandleCultureError()
        {
            // A key missing from the current language yields null, while one missing from the
            // default language yields the key text itself.
            Lang.CurrentLanguageKeyNotFound += (sender, args) => { return null; };
            Lang.DefaultLanguageKeyNotFound += (sender, args) => { return args.Key; };
        }

        public void Detach(App owner)
        {
        }
    }
}
