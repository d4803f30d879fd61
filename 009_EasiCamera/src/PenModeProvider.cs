/*
 * Holds the pen mode type used as the default, creates instances of it and tests modes against it.
 */
using System;

using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;

namespace EasiCamera
{
    public static class PenModeProvider
    {
        public static Type DefaultPenMode { get; set; } = typeof(CameraSoftPenMode);

        public static WritingPenMode GetPenMode()
        {
            // The type needs a public parameterless constructor and must derive from
            // WritingPenMode, otherwise creation or the cast throws.
            return (WritingPenMode)Activator.CreateInstance(DefaultPenMode);
        }

        public static bool IsDefaultPenMode(Mode mode)
        {
            return IsDefaultPenMode(mode.GetType());
        }

        public static bool IsPenMode(Mode mode)
        {
            return mode is WritingPenMode;
        }

        /// <summary>
        /// Matches WritingPenMode itself only, unlike the Mode overload, whose is check also
        /// accepts subclasses.
        /// </summary>
        public static bool IsPenMode(Type type)
        {
            return typeof(WritingPenMode) == type;
        }

        public static bool IsDefaultPenMode(Type type)
        {
            return DefaultPenMode == type;
        }
    }
}
