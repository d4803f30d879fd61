// Stand-in for the maker's ink-board engine (Sytazo.Paint): only the members EasiCamera calls; it draws nothing.
using System;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint
{
    /// <summary>
    /// A control on a board element that handles its own touch manipulation.
    /// </summary>
    public interface ISupportManipulationControl
    {
    }

    /// <summary>
    /// A control on a board element that scrolls its content.
    /// </summary>
    public interface IScrollTranslatorControl
    {
    }

    public class EraseStartEventArgs : EventArgs
    {
    }

    public class EraseCompleteEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Tells when the board's eraser starts and ends; this stand-in erases nothing, so neither comes.
    /// </summary>
    public static class EraseEventHelper
    {
        public static event EventHandler<EraseStartEventArgs> EraseStart;

        public static event EventHandler<EraseCompleteEventArgs> EraseComplete;
    }

    public static class SlideLocation
    {
        /// <summary>
        /// Lets each slide keep its own view position; this stand-in keeps no positions.
        /// </summary>
        public static void SwitchToIndependentLocation(Board board)
        {
        }
    }
}
