using Microsoft.Win32;

namespace EasiCamera.Shell
{
    /// <summary>
    /// Reads, writes and deletes string values in the 64-bit view of the registry.
    /// </summary>
    public static class RegistryScripts
    {
        /// <summary>
        /// Returns null when the key or the value is missing.
        /// </summary>
        public static string Read64(RegistryHive hive, string keyPath, string valueName)
        {
            using (var key = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64).OpenSubKey(keyPath))
            {
                return key?.GetValue(valueName) as string;
            }
        }

        /// <summary>
        /// Creates the key when missing; returns false when the write fails.
        /// </summary>
        public static bool Write64(RegistryHive hive, string keyPath, string valueName, string value)
        {
            try
            {
                using (var key = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64).CreateSubKey(keyPath))
                {
                    key.SetValue(valueName, value);
                    return true;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public static void Delete(RegistryHive hive, string keyPath, string valueName)
        {
            using (var key = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64).OpenSubKey(keyPath, true))
            {
                key?.DeleteValue(valueName, false);
            }
        }
    }
}
