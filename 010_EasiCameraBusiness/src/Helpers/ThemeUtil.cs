/*
 * Swaps application-wide resource dictionaries. One slot of MergedDictionaries holds the theme and
 * another holds per-language layout tweaks, and each method replaces its slot with a pack URI
 * resource from the EasiCamera assembly. Both methods rely on the collection already holding
 * entries at the indexes they use.
 */
using System;
using EasiCamera.Util;
using System.Windows;
using Sytazo.IO;
using EasiCamera.Control;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Sytazo.Windows.Localization;
using Sytazo.EasiCloud.Client;
using System.Windows.Interop;
using Sytazo.Net.Http;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;
using Sytazo.WebService;
using Sytazo.Windows;

namespace EasiCamera.Business.Helpers
{
    public static class ThemeUtil
    {
        public static void SwitchToEasiNote5Theme()
        {
            // Throws if fewer than three dictionaries are merged. Add appends, so the new theme
            // ends up at index 2 again only when the old theme was the last entry.
            Application.Current.Resources.MergedDictionaries.RemoveAt(2);
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/EasiCamera;component/Resources/EasiNoteMain.xaml")
            });
        }

        public static void SwitchToDefaultTheme()
        {
            // Follows the same slot rule as SwitchToEasiNote5Theme, and each of the two methods
            // undoes the other.
            Application.Current.Resources.MergedDictionaries.RemoveAt(2);
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/EasiCamera;component/Resources/EasiCameraMain.xaml")
            });
        }

        public static void AdjustToLanguage()
        {
            try
            {
                // The folder part comes from Lang.Current.Name, so each language needs its own
                // UIAdjust.xaml under Localizations.
                var str = $"pack://application:,,,/EasiCamera;component/Localizations/{Lang.Current.Name}/UIAdjust.xaml";
                Application.Current.Resources.MergedDictionaries.RemoveAt(1);
                // Inserting at the same index, unlike Add in the theme methods, keeps the layout
                // tweaks at index 1. A load error is logged at info level and swallowed.
                Application.Current.Resources.MergedDictionaries.Insert(1, new ResourceDictionary { Source = new Uri(str) });
            }
            catch (Exception ex)
            {
                Log.Info("Load ui adjust resource error.", ex);
            }
        }
    }
}
