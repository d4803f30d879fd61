// Stand-in for the maker's ink-board engine (Sytazo.Paint inks and pen modes): only the members EasiCamera calls; it draws nothing.
using System;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// A stroke on a slide.
    /// </summary>
    public class Ink : Element
    {
        public string Id { get; } = Guid.NewGuid().ToString("N");
    }

    public class ModeInputEventArgs : EventArgs
    {
        /// <summary>
        /// The element under the input, if the mode found one.
        /// </summary>
        public Element Element { get; set; }

        public Point Position { get; set; }
    }

    public interface IWritingPenMode
    {
    }

    /// <summary>
    /// A mode that writes ink.
    /// </summary>
    public class WritingPenMode : Mode
    {
        public WritingPenMode() : base(new ModeSettings())
        {
        }
    }

    /// <summary>
    /// The pen that writes in software; subclasses hear when a stroke starts and ends.
    /// </summary>
    public class SoftPenMode : WritingPenMode
    {
        protected virtual void OnWritingStarted(ModeInputEventArgs modeInputEventArgs, string dynamicInkId)
        {
        }

        protected virtual void OnWritingCompleted(ModeInputEventArgs modeInputEventArgs, string dynamicInkId, Ink dynamicInk)
        {
        }
    }

    public class EraserMode : Mode
    {
        public EraserMode() : base(new ModeSettings())
        {
        }
    }
}
