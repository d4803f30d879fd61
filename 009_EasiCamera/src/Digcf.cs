/*
 * Bit flags matching the Windows SetupDiGetClassDevs DIGCF values; each is one bit, so they
 * combine with OR.
 */
using System;

namespace EasiCamera
{
    [Flags]
    public enum Digcf
    {
        DigcfDefault = 0x00000001,  // only valid with DIGCF_DEVICEINTERFACE
        DigcfPresent = 0x00000002,
        DigcfAllclasses = 0x00000004,
        DigcfProfile = 0x00000008,
        DigcfDeviceinterface = 0x00000010,
    }
}
