using System;

namespace DrareNex
{
    public static class Extension
    {
        /// <summary>
        /// Windows XP and older (NT 5.x) have no "runas" verb for elevation.
        /// </summary>
        public static bool IsWindowsXp => Environment.OSVersion.Version.Major < 6;
    }
}
