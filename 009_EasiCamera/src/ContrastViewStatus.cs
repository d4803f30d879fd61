/*
 * Contrast view states; each named state is a single bit, so the values can be combined.
 */
using System;

namespace EasiCamera
{
    [Flags]
    public enum ContrastViewStatus
    {
        None = 0,

        Normal = 0x01,

        FullScreen = 0x02,

        Exited = 0x04,
    }
}
