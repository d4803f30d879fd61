// Stand-in for the maker's ink-board engine (Sytazo.Paint settings): only the members EasiCamera calls; it draws nothing.
using System;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Settings
{
    public class InkBoardSettings
    {
        public double InkThickness { get; set; }
    }

    public class EraserGestureSettings
    {
        /// <summary>
        /// Tells for a mode whether the eraser gesture may erase in it.
        /// </summary>
        public Func<Mode, bool> OnCanErase { get; set; }
    }
}
