using System;

namespace EasiCamera.Util
{
    public static class DeviceUtil
    {
        /// <summary>
        /// The USB network camera SC08 (192.168.199.1) has appeared.
        /// </summary>
        public static event EventHandler FindSC08;

        /// <summary>
        /// The USB network camera SC08 has gone.
        /// </summary>
        public static event EventHandler LostSC08;
    }
}
