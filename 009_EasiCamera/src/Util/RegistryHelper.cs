using Microsoft.Win32;

namespace EasiCamera.Util
{
    /// <summary>
    /// Shared reader of registry values under <see cref="BaseRegistryKey"/>\<see cref="SubKey"/>.
    /// </summary>
    public class RegistryHelper
    {
        private static readonly RegistryHelper Instance = new RegistryHelper();

        public static RegistryHelper GetInstance()
        {
            return Instance;
        }

        public RegistryKey BaseRegistryKey { get; set; } = Registry.LocalMachine;

        public string SubKey { get; set; }

        /// <summary>
        /// The value as a string, or null when the key or the value is missing.
        /// </summary>
        public string Read(string keyName)
        {
            using (var key = BaseRegistryKey.OpenSubKey(SubKey))
            {
                return key?.GetValue(keyName)?.ToString();
            }
        }

        /// <summary>
        /// Creates the key when it is missing.
        /// </summary>
        public void Write(string keyName, object value)
        {
            using (var key = BaseRegistryKey.CreateSubKey(SubKey))
            {
                key.SetValue(keyName, value);
            }
        }

        /// <summary>
        /// Creates the key when it is missing; the value is stored as the given kind.
        /// </summary>
        public void Write(string keyName, object value, RegistryValueKind kind)
        {
            using (var key = BaseRegistryKey.CreateSubKey(SubKey))
            {
                key.SetValue(keyName, value, kind);
            }
        }
    }
}
