// Stand-in for the maker's localisation (Sytazo.Windows.Localization): only the members EasiCamera calls; no language is loaded, so no key is found.
namespace Sytazo.Windows.Localization
{
    public static class Lang
    {
        /// <summary>
        /// The language of the texts.
        /// </summary>
        public static System.Globalization.CultureInfo Current { get; set; } = System.Globalization.CultureInfo.CurrentUICulture;

        /// <summary>
        /// Returns the text of a key in the current language, or null when the key is not found.
        /// </summary>
        public static string Get(string key) => TryGet(key, out var value) ? value : null;

        /// <summary>
        /// Returns the text of a key with the arguments put in its places, or null when the key is
        /// not found.
        /// </summary>
        public static string Get(string key, params object[] args) => TryGet(key, out var value) ? string.Format(value, args) : null;

        public static bool TryGet(string key, out string value)
        {
            value = null;
            return false;
        }
    }
}
