/*
 * Sets up localization at startup. It registers a YAML language source over the Localizations
 * folder under the application base, fixes the default culture to Simplified Chinese, and picks
 * the current culture from the OS UI culture. It then installs fallbacks for keys missing from the
 * current or default language. Each call to InitCulture adds another source and another pair of
 * handlers, so it is meant to run once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Sytazo.IO;
using EasiCamera.Shell.Localizations.Yaml;
using Sytazo.Windows.Localization;

namespace EasiCamera.Shell.Localizations {
    // ReSharper disable once InconsistentNaming
    public static class CultureUtils {
        private const string EnglishLangTag = "en";
        private const string SimpleChineseLangTag = "zh-CHS";
        private const string TraditionalChineseLangTag = "zh-CHT";

        public static void InitCulture() {
            var localizationsFolder = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"Localizations");
            Lang.Sources.Add(new YamlLanguageSource(localizationsFolder));

            Lang.Default = new CultureInfo(SimpleChineseLangTag);
			Lang.Current = new CultureInfo(GetLanguageMatchTheSystem());

         
            HandleCultureError();
        }

        private static string GetLanguageMatchTheSystem()
        {
            var systemLanguageRegion = System.Globalization.CultureInfo.CurrentUICulture.Name;
            Log.Info($"get systemLanguageRegion {systemLanguageRegion}");
            // Matching uses the exact culture name, so only "en-US" maps to English. Names such as
            // "en-GB", "fr-FR" or "zh-Hans-CN" are not listed and fall through to the Simplified
            // Chinese default.
            switch (systemLanguageRegion)
            {
                case "zh":
                case "zh-CN":
                case "zh-SG":
                case "zh-Hans":
                    return SimpleChineseLangTag;
                case "zh-HK":
                case "zh-MO":
                case "zh-TW":
                case "zh-Hant":
                    return TraditionalChineseLangTag;
                case "en-US":
                    return EnglishLangTag;
                default:
                    return SimpleChineseLangTag;
            }
        }

        [DebuggerStepThrough]
        [SuppressMessage("ReSharper", "MergeTryWithCatch")]
        [SuppressMessage("ReSharper", "EmptyGeneralCatchClause")]
        private static void HandleCultureError() {
            Lang.CurrentLanguageKeyNotFound += (sender, args) => {
                    return null;
            };
            // A key missing from the default language is shown as its last dotted segment, so
            // "Lang.Windows.Yes" displays "Yes".
            Lang.DefaultLanguageKeyNotFound += (sender, args) => {
                    return GetLangValuePart(args.Key);
            };
        }

        private static string GetLangValuePart(string key) {
            // Empty segments are dropped, so "a..b." gives "b". An empty key splits into nothing,
            // and the null from LastOrDefault becomes "".
            return key.Split(new[] {"."}, StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? "";
        }

        private static readonly List<string> LanguageSettings = new List<string>() {
            EnglishLangTag,
            SimpleChineseLangTag,
        };
    }
}
