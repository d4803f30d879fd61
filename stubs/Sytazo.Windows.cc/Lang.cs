// Stand-in for the maker's localisation (Sytazo.Windows.Localization): only the members EasiCamera calls; texts come from the added language sources
// and are published in the application's resources for {DynamicResource Lang.*}.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Sytazo.Windows.Localization
{
    public static class Lang
    {
        private static readonly Dictionary<string, Dictionary<string, string>> _texts = new Dictionary<string, Dictionary<string, string>>();

        private static int _sourceCount;

        private static CultureInfo _current = CultureInfo.CurrentUICulture;

        private static CultureInfo _default;

        private static List<string> _publishedKeys = new List<string>();

        static Lang()
        {
            Sources.CollectionChanged += (sender, e) => Publish();
        }

        /// <summary>
        /// The language of the texts.
        /// </summary>
        public static CultureInfo Current
        {
            get => _current;
            set
            {
                _current = value;
                Publish();
            }
        }

        /// <summary>
        /// The language asked when the current one lacks a key.
        /// </summary>
        public static CultureInfo Default
        {
            get => _default;
            set
            {
                _default = value;
                Publish();
            }
        }

        /// <summary>
        /// Where the languages are read from.
        /// </summary>
        public static ObservableCollection<ILanguageSource> Sources { get; } = new ObservableCollection<ILanguageSource>();

        public static event Func<object, LanguageKeyNotFoundEventArgs, string> CurrentLanguageKeyNotFound;

        public static event Func<object, LanguageKeyNotFoundEventArgs, string> DefaultLanguageKeyNotFound;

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
            var args = new LanguageKeyNotFoundEventArgs(key);
            value = Find(Current, key) ?? CurrentLanguageKeyNotFound?.Invoke(null, args)
                ?? Find(Default, key) ?? DefaultLanguageKeyNotFound?.Invoke(null, args);
            return value != null;
        }

        private static string Find(CultureInfo culture, string key) => Texts(culture).TryGetValue(key, out var value) ? value : null;

        private static Dictionary<string, string> Texts(CultureInfo culture)
        {
            if (culture == null)
            {
                return new Dictionary<string, string>();
            }
            Dictionary<string, string> texts;
            // Tests and the start read texts on several threads while sources are added.
            lock (_texts)
            {
                // A source added since the texts were read is read too.
                if (_sourceCount != Sources.Count)
                {
                    _texts.Clear();
                    _sourceCount = Sources.Count;
                }
                if (!_texts.TryGetValue(culture.Name, out texts))
                {
                    texts = new Dictionary<string, string>();
                    foreach (var language in Sources.ToArray().SelectMany(x => x.GetLanguages()).Where(x => x.Culture.Name == culture.Name))
                    {
                        foreach (var kv in language.Reader.Read(culture))
                        {
                            texts[kv.Key] = kv.Value;
                        }
                    }
                    _texts[culture.Name] = texts;
                }
            }
            return texts;
        }

        /// <summary>
        /// Puts the texts in the application's resources under their keys, the current language's
        /// over the default's, in place of those put there before; no application, nothing to do.
        /// </summary>
        private static void Publish()
        {
            var application = Application.Current;
            if (application != null)
            {
                Publish(application);
            }
        }

        // Apart from Publish(): a method is compiled whole, and where WPF is missing (the tests under
        // Mono) only Application.Current is declared.
        private static void Publish(Application application)
        {
            var resources = application.Resources;
            var texts = new Dictionary<string, string>();
            foreach (var kv in Texts(Default).Concat(Texts(Current)))
            {
                texts[kv.Key] = kv.Value;
            }
            _publishedKeys.ForEach(resources.Remove);
            foreach (var kv in texts)
            {
                resources[kv.Key] = kv.Value;
            }
            _publishedKeys = texts.Keys.ToList();
        }
    }

    /// <summary>
    /// Reads the texts of one language.
    /// </summary>
    public interface ILanguageReader
    {
        Dictionary<string, string> Read(CultureInfo culture);
    }

    /// <summary>
    /// Lists the languages found in one place.
    /// </summary>
    public interface ILanguageSource
    {
        IEnumerable<Language> GetLanguages();
    }

    public class Language
    {
        public Language(CultureInfo culture, ILanguageReader reader)
        {
            Culture = culture;
            Reader = reader;
        }

        public CultureInfo Culture { get; }

        public ILanguageReader Reader { get; }
    }

    public class LanguageKeyNotFoundEventArgs : EventArgs
    {
        public LanguageKeyNotFoundEventArgs(string key) => Key = key;

        public string Key { get; }
    }
}
