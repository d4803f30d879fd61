/*
 * Tree node wrapping one YamlData entry. The constructor only records the parent, so callers must
 * add the node to the parent's Children themselves.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace EasiCamera.Shell.Localizations.Yaml {
    [DebuggerDisplay("Key={Data.Key},Value={Data.Value}")]
    internal class YamlNode {
        public YamlNode Parent { get; }
        public YamlData Data { get; }
        public List<YamlNode> Children { get; }

        public YamlNode(YamlData data, YamlNode parent) {
            Data = data;
            Parent = parent;
            Children = new List<YamlNode>();
        }
    }
}
