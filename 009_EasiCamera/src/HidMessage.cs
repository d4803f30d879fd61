/*
 * HID messages: Key1 starts at 1, so Key5 is 5 and ResponseLedLightIsOff is 9.
 */
namespace EasiCamera
{
    public enum HidMessage
    { 
        Key1 = 1,
        Key2,
        Key3,
        Key4,
        Key5,

        LedOn,
        LedOff,
        ResponseLedLightIsOn,
        ResponseLedLightIsOff,
    }
}
