/*
 * Touch LED state: off, on or flashing, numbered 0 to 2.
 */
namespace EasiCamera 
{
    public enum TouchLedState
    { 
        Off = 0,

        On = 1,

        Flashing = 2,
    }
}
