/*
 * Loads one language's strings from a fixed set of YAML files and merges the key/value pairs from
 * every file into a single dictionary.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using YamlDotNet.Serialization;
using Sytazo.Windows.Localization;

namespace EasiCamera.Shell.Localizations.Yaml {
    internal class YamlLanguageReader : ILanguageReader {
        private readonly IEnumerable<FileInfo> _files;

        public YamlLanguageReader(IEnumerable<string> fileNames) {
            // The Select is lazy, so each enumeration builds fresh FileInfo objects and checks
            // existence again. The constructor fails at once if any file is missing, while Read
            // skips files deleted later.
            _files = fileNames.Select(x => new FileInfo(x));
            if (_files.Any(x => !x.Exists)) {
                throw new FileNotFoundException("指定的语言文件集合中包含不存在的文件。");
            }
        }

        public Dictionary<string, string> Read(CultureInfo culture) {
            var dict = new Dictionary<string, string>(256);
            foreach (var kv in _files.Where(x => x.Exists).SelectMany(file => ReadInner(file.FullName, culture))) {
                // Later files win: a key found in two files keeps the value from the file
                // enumerated last.
                dict[kv.Key] = kv.Value;
            }
            return dict;
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private IEnumerable<KeyValuePair<string, string>> ReadInner(string fileName, CultureInfo culture) {
            return YamlParser.Parse(fileName);
        }
    }
}
