using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;

namespace EasiCamera
{
    /// <summary>
    /// Parser of command line arguments.
    /// </summary>
    /// <example>
    /// ArgumentEngine.Parse(args);
    /// ArgumentEngine.Get("SettingResetToDefault");
    /// </example>
    public static class ArgumentEngine
    {
        private static Dictionary<string, string> _argsDictionary;

        /// <summary>
        /// Parse command line arguments.
        /// </summary>
        /// <param name="args">command line arguments</param>
        public static void Parse(string[] args)
        {
            if (args == null) {
                throw new ArgumentNullException("args");
            }

            // Arguments are read as key/value pairs, with keys and values both lower-cased; each
            // call replaces the earlier result. {"-Mode","Test","-x"} gives one entry, "-mode" =
            // "test".
            _argsDictionary = new Dictionary<string, string>();
            // 0 for an even count and 1 for an odd one, so the loop stops before an unpaired final
            // argument.
            var unpairedCount = args.Length % 2;
            for (int i = 0; i < args.Length - unpairedCount; i += 2) {
                // A repeated key makes Dictionary.Add throw ArgumentException.
                _argsDictionary.Add(args[i].ToLower(CultureInfo.InvariantCulture), args[i + 1].ToLower(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Get command line argument.
        /// </summary>
        /// <param name="key">key of the argument</param>
        /// <returns>value of the argument. if not found, return null.</returns>
        public static string Get(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");

            // Get before Parse throws.
            if (_argsDictionary == null)
                throw new ArgumentNullException("try parse argument line first before you can get value");

            // Lookup ignores case through lower-casing, and values always come back lower-cased.
            if (_argsDictionary.ContainsKey(key.ToLower(CultureInfo.InvariantCulture)))
                return _argsDictionary[key.ToLower(CultureInfo.InvariantCulture)];
            return null;
        }

        /// <summary>
        /// Get command line argument.
        /// </summary>
        /// <param name="key">key of the argument</param>
        /// <param name="val">if found, val is the value. If not found, val is null</param>
        /// <returns>true if found, vice versa.</returns>
        public static bool TryGet(string key, out string val)
        {
            var value = Get(key);
            val = value;
            return value != null ? true : false;
        }
    }
}
