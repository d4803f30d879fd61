using System;
using System.Linq;

namespace EasiCamera.Util
{
    public static class TimeStampHelper
    {
        /// <summary>
        /// The five argument bytes of the wireless camera's time check: the Unix time in seconds as
        /// four little-endian bytes, then the local offset from UTC in whole hours as a signed byte.
        /// </summary>
        public static byte[] GetVerifyTimeArgs()
        {
            var now = DateTimeOffset.Now;
            return BitConverter.GetBytes((uint)now.ToUnixTimeSeconds()).Concat(new[] { (byte)(sbyte)now.Offset.Hours }).ToArray();
        }
    }
}
