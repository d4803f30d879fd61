using System;

namespace EasiCamera
{
    /// <summary>
    /// With [Flags], WorkingWell and Exceptional are separate bits (1 and 2). Unknown (0) means
    /// neither bit is set.
    /// </summary>
    [Flags]
    public enum CheckingResultStatus
    {
        Unknown = 0,
        /// <summary>
        /// 工作正常
        /// </summary>
        WorkingWell = 1,
        /// <summary>
        /// 工作不正常
        /// </summary>
        Exceptional = 2,
    }
}
