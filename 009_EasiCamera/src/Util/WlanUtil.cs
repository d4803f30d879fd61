using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace EasiCamera.Util
{
    public static class WlanUtil
    {
        /// <summary>
        /// The Wi-Fi network of the wireless cameras, which the program joins at start.
        /// </summary>
        public const string DefaultWifiName = "EasiCamera";

        /// <summary>
        /// Joins the Wi-Fi network unless already on it, first adding its profile from the XML
        /// file when there is one (netsh); true when connected. Without netsh it is false.
        /// </summary>
        public static Task<bool> CheckAndConnectWifi(string ssid, string profilePath)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (Netsh("wlan show interfaces", out var interfaces) && interfaces.Contains(ssid))
                    {
                        return true;
                    }

                    if (File.Exists(profilePath))
                    {
                        Netsh($"wlan add profile filename=\"{profilePath}\"", out _);
                    }

                    return Netsh($"wlan connect name=\"{ssid}\"", out _);
                }
                catch (Exception)
                {
                    return false;
                }
            });
        }

        private static bool Netsh(string arguments, out string output)
        {
            var info = new ProcessStartInfo("netsh", arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            using (var process = Process.Start(info))
            {
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode == 0;
            }
        }

        /// <summary>
        /// The MAC address of this machine's first running wireless adapter, as upper-case hex pairs
        /// joined by colons ("AA:BB:CC:DD:EE:FF"); null when there is none.
        /// </summary>
        public static string GetMac()
        {
            var wlan = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 && n.OperationalStatus == OperationalStatus.Up);
            return wlan == null ? null : string.Join(":", wlan.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
        }
    }
}
