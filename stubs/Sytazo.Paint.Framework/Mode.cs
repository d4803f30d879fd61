// Stand-in for the maker's ink-board engine (Sytazo.Paint.Framework): only the members EasiCamera calls; it draws nothing.
using System;
using System.Collections.Generic;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// A board input mode (pen, eraser, roaming ...).
    /// </summary>
    public class Mode
    {
        public Mode(ModeSettings settings)
        {
            Settings = settings;
        }

        public ModeSettings Settings { get; }
    }

    public class ModeSettings
    {
        public ModeSettings(bool isTemporary = false, bool isIgnore = false, bool isSingleTouchSupported = true,
            bool isManipulationSupported = false)
        {
            IsTemporary = isTemporary;
            IsIgnore = isIgnore;
            IsSingleTouchSupported = isSingleTouchSupported;
            IsManipulationSupported = isManipulationSupported;
        }

        public bool IsTemporary { get; }

        public bool IsIgnore { get; }

        public bool IsSingleTouchSupported { get; }

        public bool IsManipulationSupported { get; }
    }

    /// <summary>
    /// A mode made of operations.
    /// </summary>
    public class CompositeMode : Mode
    {
        public CompositeMode(ModeSettings settings) : base(settings)
        {
        }

        public IList<IModeOperation> ModeOperations { get; set; } = new List<IModeOperation>();
    }

    public interface IModeOperation
    {
    }

    /// <summary>
    /// An operation that readies the board while its mode is the board's mode.
    /// </summary>
    public interface IModePrepareOperation : IModeOperation
    {
        /// <summary>
        /// The board's current slide, kept up to date while the mode is on.
        /// </summary>
        Slide CurrentSlide { get; set; }

        void OnSwitchOn();

        void OnSwitchOff();
    }

    public class ModeChangeEventArgs : EventArgs
    {
        public ModeChangeEventArgs(Mode newValue)
        {
            NewValue = newValue;
        }

        public Mode NewValue { get; }
    }
}
