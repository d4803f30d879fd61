// Stand-in for the maker's key/value assembly attribute (Sytazo.AssemblyInfoAttribute): only the members EasiCamera calls.
using System;

namespace Sytazo
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public string Value { get; }
    }
}
