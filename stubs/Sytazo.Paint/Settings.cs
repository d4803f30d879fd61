// Stand-in for the maker's ink-board engine (Sytazo.Paint settings): only the members EasiCamera calls; it draws nothing.
using System;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Settings
{
    public class InkBoardSettings
    {
        public double InkThickness { get; set; }

        public Color InkColor { get; set; }
    }

    public class SmartPenSettings
    {
        /// <summary>
        /// Tells for a mode whether the smart pen writes in it.
        /// </summary>
        public Func<Mode, bool> OnCanWrite { get; set; }
    }

    public class EraserGestureSettings
    {
        /// <summary>
        /// Tells for a mode whether the eraser gesture may erase in it.
        /// </summary>
        public Func<Mode, bool> OnCanErase { get; set; }

        /// <summary>
        /// Touches at or below this size are not eraser gestures.
        /// </summary>
        public static Size MinEraserSize { get; set; }

        /// <summary>
        /// Tells from a touch's size (and its source) whether it is an eraser gesture.
        /// </summary>
        public Func<Size, object, bool> OnIsEraserGesture { get; set; }

        public TimeSpan CloseDurationFromInputStarting { get; set; }

        /// <summary>
        /// Gives the eraser's scale for a touch's size (and its source).
        /// </summary>
        public Func<Size, object, double> TouchAreaToEraserSizeConversionAlgorithm { get; set; }
    }

    public static class EraserSettings
    {
        public static Size DefaultEraserSize { get; set; } = new Size(40, 60);
    }
}
