using System;

namespace EasiCamera.Util
{
    public static class OsVersion
    {
        /// <summary>
        /// Whether this is Windows 7 (version 6.1) or an older Windows.
        /// </summary>
        public static bool IsWin7OrLower()
        {
            var version = Environment.OSVersion.Version;
            return Environment.OSVersion.Platform == PlatformID.Win32NT && version < new Version(6, 2);
        }
    }
}
