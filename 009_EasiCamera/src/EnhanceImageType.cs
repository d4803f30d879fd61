/*
 * Single-bit flags, so several image types can be enhanced at once; None is 0.
 */
using System;

namespace EasiCamera
{
    [Flags]
    public enum EnhanceImageType
    {
        None = 0,
        Original = 0x01,
        PrintPaper = 0x02,
        ColorPhoto = 0x04,
    }
}
