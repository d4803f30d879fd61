using System;

namespace EasiCamera.Util
{
    public static class DateTimeExtension
    {
        /// <summary>
        /// Unix time stamp in seconds.
        /// </summary>
        public static long ToTimeStamp(this DateTime time)
        {
            return new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeSeconds();
        }
    }
}
