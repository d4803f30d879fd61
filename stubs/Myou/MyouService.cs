// Stand-in for the maker's Myou SDK (usage analytics and crash reports to its cloud, which is not
// here): it sends nothing, keeps no cache and reports no crash.
using System;
using System.Collections.Generic;

namespace Myou
{
    public class CrashEventArgs : EventArgs
    {
        /// <summary>
        /// Texts attached to the crash report.
        /// </summary>
        public List<string> CrashInfoList { get; } = new List<string>();
    }

    public static class MyouService
    {
        public static event EventHandler<CrashEventArgs> Crashed;

        public static void Init(string appName, string version, string appKey, string channel, bool catchCrashes)
        {
        }

        public static void PostCacheDataAsync()
        {
        }

        public static void PostEventAsync(string eventId)
        {
        }

        public static void PostEventAsync(string eventId, string eventValue)
        {
        }

        public static void PostErrorMessage(string message)
        {
        }

        public static void SaveBufferToCacheFile(string reason)
        {
        }

        public static class HardwareInfo
        {
            /// <summary>
            /// MD5 of the device id; none here.
            /// </summary>
            public static string DeviceidMd5 => string.Empty;
        }
    }
}
