/*
 * Plain record for one parsed YAML entry with a key, a Span, a name and a value. The parameterless
 * constructor leaves Span at -1 instead of 0.
 */
using System.Diagnostics;

namespace EasiCamera.Shell.Localizations.Yaml {
    [DebuggerDisplay("Key={Key},Value={Value}")]
    internal class YamlData {
        public string Key { get; set; }
        public int Span { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }

        public YamlData() {
            Span = -1;
        }

        public YamlData(string key, int span, string name, string value) {
            Key = key;
            Span = span;
            Name = name;
            Value = value;
        }
    }
}
