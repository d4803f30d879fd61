/*
 * Loads every YAML document in the file and walks each root recursively, joining mapping keys with
 * dots into one flat list that keeps file order and duplicate keys.
 */
using System.Collections.Generic;
using System.IO;
using YamlDotNet.RepresentationModel;
using YNode = YamlDotNet.RepresentationModel.YamlNode;

namespace EasiCamera.Shell.Localizations.Yaml {
    /// <summary>
    /// Flattens a language YAML file into dotted keys: "Lang: { Windows: { Yes: 是 } }" gives
    /// "Lang.Windows.Yes" = "是".
    /// </summary>
    internal static class YamlParser {
        public static IEnumerable<KeyValuePair<string, string>> Parse(string fileName) {
            var stream = new YamlStream();
            using (var reader = File.OpenText(fileName)) {
                stream.Load(reader);
            }
            var list = new List<KeyValuePair<string, string>>();
            foreach (var document in stream.Documents) {
                // The root starts with no prefix, so a document that is just a scalar adds
                // nothing.
                Flatten(document.RootNode, null, list);
            }
            return list;
        }

        private static void Flatten(YNode node, string prefix, List<KeyValuePair<string, string>> list) {
            // Sequences and other node kinds are skipped with all they hold.
            if (node is YamlMappingNode mapping) {
                foreach (var child in mapping.Children) {
                    // A key that is not a scalar throws InvalidCastException.
                    var name = ((YamlScalarNode)child.Key).Value;
                    Flatten(child.Value, prefix == null ? name : prefix + "." + name, list);
                }
            }
            else if (node is YamlScalarNode scalar && prefix != null) {
                list.Add(new KeyValuePair<string, string>(prefix, scalar.Value));
            }
        }
    }
}
