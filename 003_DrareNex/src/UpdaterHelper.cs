using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace DrareNex
{
    /// <summary>
    /// The native update library (LibEasiUpdate.dll, shipped beside this program) that asks the update
    /// server, and the registry and script steps around it.
    /// </summary>
    public static class UpdaterHelper
    {
        private const string Library = @"LibEasiUpdate.dll";

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Initialize();

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int UnInitialize();

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateContext(string appKey);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateUpdateInfo();

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int SetAppName(IntPtr info, string name);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int SetAppKey(IntPtr info, string key);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int SetAppVersion(IntPtr info, string version);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetUpdateType(IntPtr info, int updateType);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int SetPlatform(IntPtr info, string platform);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int SetDirectory(IntPtr info, string directory);

        /// <summary>
        /// Returns an <see cref="UpdateType"/>; fills the package path (url), its <see cref="PathType"/>
        /// and the new version (message).
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int CheckUpdateInfo(IntPtr context, IntPtr info, StringBuilder url, ref int pathType, StringBuilder message);

        /// <summary>
        /// Runs a package's script, if it has one, from its folder and waits for it.
        /// </summary>
        public static void RunUpdateBat(string path)
        {
            if (!File.Exists(path))
                return;
            Logger.LogOut($@"执行脚本：{path}");
            var info = new ProcessStartInfo(path) { WorkingDirectory = Path.GetDirectoryName(path), UseShellExecute = false, CreateNoWindow = true };
            using (var process = Process.Start(info))
                process.WaitForExit();
        }

        /// <summary>
        /// Writes the new version into the application's key (HKLM\SOFTWARE\company\app).
        /// </summary>
        public static void UpdateRegistry(string appName, string version, string company)
        {
            using (var key = OpenKey(appName, company, true))
                key.SetValue(@"Version", version);
        }

        public static string GetValueFromRegistry(string valueName, string appName, string company)
        {
            using (var key = OpenKey(appName, company, false))
                return key?.GetValue(valueName)?.ToString();
        }

        /// <summary>
        /// The application's key, or its copy under Wow6432Node where a 32-bit installer wrote it.
        /// </summary>
        private static RegistryKey OpenKey(string appName, string company, bool writable)
        {
            return Registry.LocalMachine.OpenSubKey($@"SOFTWARE\{company}\{appName}", writable)
                ?? Registry.LocalMachine.OpenSubKey($@"SOFTWARE\Wow6432Node\{company}\{appName}", writable);
        }
    }
}
