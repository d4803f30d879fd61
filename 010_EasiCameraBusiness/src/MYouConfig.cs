/*
 * Builds the update-check request and reports the app version, with a test override read from a
 * file on the desktop. When that file exists, its text is parsed as a version and used instead of
 * the built-in version, and the device MAC sent to the server is replaced by a fixed default.
 * Otherwise the MAC comes from the first network interface that has a physical address. Each
 * lookup catches its exceptions, logs them and falls back to the built-in version or the default
 * MAC.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

namespace EasiCamera.Business
{
    public static class MYouConfig
    {
        private const string TestFile = @"UpdateTest.txt";
        private const string DefaultMac = @"99:99:99:99:99:99";

        public static string IwbAppKey => "YOUR_IWB_APP_KEY";

        public static string PcAppKey => "YOUR_PC_APP_KEY";

        public static string UpdateUrl
        {
            get
            {
                // An empty result, from a missing or unparsable test file, falls back to the
                // built-in version.
                var currentVersion = TryToLoadTestVersion();
                if (string.IsNullOrEmpty(currentVersion))
                {
                    currentVersion = EC.Info.Version;
                }
                var strIwbVersion = @"appKey=" + IwbAppKey + @"&versionCode=" + currentVersion;
                var platform = @"platform=windows_app&deviceMac=" + TryToGetMac();
                // EASICAMERA_UPDATE_URL names another update server.
                var server = Environment.GetEnvironmentVariable("EASICAMERA_UPDATE_URL") ?? @"http://update.example/api/v1/update";
                // Query shape: server?appKey=…&versionCode=…&platform=windows_app&deviceMac=….
                return server + @"?" + strIwbVersion + @"&" + platform;
            }
        }

        private static string TryToLoadTestVersion()
        {
            try
            {
                var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                var filePath = Path.Combine(desktopPath, TestFile);
                if (!File.Exists(filePath))
                    return string.Empty;

                // Text that does not parse as a version throws; the catch logs it and returns
                // empty.
                return Version.Parse(File.ReadAllText(filePath)).ToString();
            }
            catch (Exception exception)
            {
                Sytazo.IO.Log.Warn("Load test version error.", exception);
                return string.Empty;
            }
        }

        private static string TryToGetMac()
        {
            try
            {
                var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                var filePath = Path.Combine(desktopPath, TestFile);
                // A test file forces the default MAC even when a real interface exists.
                if (File.Exists(filePath))
                    return DefaultMac;

                var interfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (var network in interfaces)
                {
                    var temp = network.GetPhysicalAddress().ToString();
                    // Interfaces with an empty address are skipped; if none has one, the default
                    // is returned.
                    if (temp.Length > 0)
                    {
                        // Inserts a colon after every two characters and then drops the last one,
                        // e.g. AABBCC becomes AA:BB:CC: and then AA:BB:CC.
                        var mac = Regex.Replace(temp, @".{2}", @"$0:");
                        return mac.Remove(mac.Length - 1);
                    }
                }
                return DefaultMac;
            }
            catch (Exception exception)
            {
                Sytazo.IO.Log.Warn("Try to get mac info error.", exception);
                return DefaultMac;
            }
        }

        public static string GetVersion()
        {
            try
            {
                var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                var filePath = Path.Combine(desktopPath, TestFile);
                // Same rule as UpdateUrl, except that a parse error here also falls back to the
                // built-in version through the catch.
                if (File.Exists(filePath))
                {
                    return Version.Parse(File.ReadAllText(filePath)).ToString();
                }
                else
                {
                    return EC.Info.Version;
                }
            }
            catch (Exception exception)
            {
                Sytazo.IO.Log.Warn("Get app versin error.", exception);
                return EC.Info.Version;
            }
        }
    }
}
