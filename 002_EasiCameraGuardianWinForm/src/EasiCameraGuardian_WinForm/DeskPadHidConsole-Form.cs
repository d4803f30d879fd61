/*
 * Enumerations for HID messages, five keys plus LED on and off, and for touch LED states.
 */
using HidLibrary;

namespace EasiCameraGuardian_WinForm
{
    public enum HidMessage
    {
        Key1,
        Key2,
        Key3,
        Key4,
        Key5,
        LedOn,
        LedOff
    }

    internal enum TouchLedState
    {
        Off,
        On,
        Flashing
    }
}
