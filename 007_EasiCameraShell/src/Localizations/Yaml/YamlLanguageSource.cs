/*
 * Finds the languages available under a root folder. Each subfolder or top-level *.yml file whose
 * name is a culture name counts as one language and gets a reader over its files. The folder is
 * scanned again on every GetLanguages call, and a missing folder yields no languages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using YamlDotNet.Serialization;
using Sytazo.Windows.Localization;

namespace EasiCamera.Shell.Localizations.Yaml {
    internal class YamlLanguageSource : ILanguageSource {
        public Uri Source { get; }

        public YamlLanguageSource(string folder) {
            // A relative folder is resolved against the current directory before it becomes an
            // absolute Uri.
            Source = new Uri(new DirectoryInfo(folder).FullName, UriKind.Absolute);
        }

        public YamlLanguageSource(Uri source) {
            Source = source;
        }

        public IEnumerable<Language> GetLanguages() {
            return LoadFromFileSystem();
        }

        private const string FilePattern = "*.yml";

        private IEnumerable<Language> LoadFromFileSystem() {
            var rootDirectoryInfo = new DirectoryInfo(Source.LocalPath);
            if (!rootDirectoryInfo.Exists) {
                return Enumerable.Empty<Language>();
            }

            var directoryInfos = rootDirectoryInfo.EnumerateDirectories("*", SearchOption.TopDirectoryOnly).ToArray();
            var fileInfos = rootDirectoryInfo.EnumerateFiles(FilePattern, SearchOption.TopDirectoryOnly).ToArray();
            var list = new List<Language>(directoryInfos.Length + fileInfos.Length);
            list.AddRange(directoryInfos.Select(dir => {
                var culture = GetCulture(dir.Name);
                // A folder such as zh-CHS contributes every *.yml file beneath it at any depth. A
                // culture that has both a folder and a file gets two separate entries.
                return culture != null
                    ? new Language(culture, new YamlLanguageReader(dir.EnumerateFiles(FilePattern, SearchOption.AllDirectories).Select(x => x.FullName)))
                    : null;
            }).Where(x => x != null));
            list.AddRange(fileInfos.Select(file => {
                // A top-level file en.yml becomes culture en; files whose names are not cultures
                // are dropped.
                var culture = GetCulture(Path.GetFileNameWithoutExtension(file.Name));
                return culture != null ? new Language(culture, new YamlLanguageReader(new[] {file.FullName})) : null;
            }).Where(x => x != null));
            return list;
        }

        private static CultureInfo GetCulture(string name) {
            CultureInfo culture = null;
            try {
                // An unknown culture name throws CultureNotFoundException, which is turned into
                // null here so the callers can filter it out.
                culture = new CultureInfo(name);
            }
            catch (CultureNotFoundException) {
                // ignored
            }

            return culture;
        }
    }
}
