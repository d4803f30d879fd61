using System.Linq;
using System.Net.NetworkInformation;

namespace EasiCamera.Util
{
    public static class WlanUtil
    {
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
