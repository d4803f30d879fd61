// Stand-in for the maker's ink-board engine (Sytazo.Paint.Ink.HardwareAccelaratedInks): only the members EasiCamera calls; it draws nothing.
using System.Windows.Input.StylusPlugIns;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;

namespace Sytazo.Paint.Ink.HardwareAccelaratedInks
{
    public class WritingContext
    {
    }

    /// <summary>
    /// The pen that writes on the stylus thread; subclasses hear when a stroke starts, ends or is
    /// cancelled.
    /// </summary>
    public class HardwareAccelaratedWritingMode : WritingPenMode
    {
        protected virtual void OnWritingStarted(RawStylusInput rawStylusInput, WritingContext context)
        {
        }

        protected virtual void OnWritingCanceled(int deviceId, Element ink)
        {
        }

        protected virtual void OnWritingCompleted(int deviceId, Element ink)
        {
        }
    }
}
