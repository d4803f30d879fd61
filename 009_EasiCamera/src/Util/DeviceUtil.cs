using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace EasiCamera.Util
{
    public static class DeviceUtil
    {
        /// <summary>
        /// The address an SC08 on USB gives this machine (the camera itself is 192.168.199.1).
        /// </summary>
        private const string Sc08HostAddress = "192.168.199.188";

        private static bool _hasSc08;

        /// <summary>
        /// Watches this machine's addresses: the SC08's network adapter coming or going raises
        /// FindSC08 or LostSC08.
        /// </summary>
        static DeviceUtil()
        {
            _hasSc08 = HasSc08Address();
            NetworkChange.NetworkAddressChanged += (sender, e) =>
            {
                var hasSc08 = HasSc08Address();
                if (hasSc08 != _hasSc08)
                {
                    _hasSc08 = hasSc08;
                    (hasSc08 ? FindSC08 : LostSC08)?.Invoke(null, EventArgs.Empty);
                }
            };
        }

        /// <summary>
        /// The USB network camera SC08 (192.168.199.1) has appeared.
        /// </summary>
        public static event EventHandler FindSC08;

        /// <summary>
        /// The USB network camera SC08 has gone.
        /// </summary>
        public static event EventHandler LostSC08;

        private static bool HasSc08Address()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Any(a => a.Address.ToString() == Sc08HostAddress);
        }
    }
}
