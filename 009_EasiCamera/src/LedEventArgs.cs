/*
 * Event data for LED changes: an on/off flag with a level for an LED, and a TouchLedState for the
 * touch LED.
 */
using System;

namespace EasiCamera
{
    /// <summary>
    /// Led状态
    /// </summary>
    public class LedEventArgs : System.EventArgs
    {
        public bool IsOn { get; private set; }
        public uint Level { get; private set; }

        /// <summary>
        /// Both values are fixed at construction because the setters are private.
        /// </summary>
        public LedEventArgs(bool ison, uint level)
        {
            IsOn = ison;
            Level = level;
        }
    }

    /// <summary>
    /// 触控LED灯亮灭状态
    /// </summary>
    public class TouchLedEventArgs : System.EventArgs
    {
        public TouchLedState State { get; private set; }

        public TouchLedEventArgs(TouchLedState state)
        {
            this.State = state;
        }
    }
}
