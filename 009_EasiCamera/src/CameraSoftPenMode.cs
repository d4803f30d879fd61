/*
 * Soft-pen writing mode that keeps the base class's stroke handling and, only after that handling
 * runs, publishes "WritingStarted" or "WritingCompleted" on the event aggregator taken from the
 * current composition container, so subscribers learn of strokes without holding a reference to
 * the mode.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;

namespace EasiCamera
{
    public class CameraSoftPenMode : SoftPenMode, IWritingPenMode
    {
        protected override void OnWritingStarted(ModeInputEventArgs modeInputEventArgs, string dynamicInkId)
        {
            base.OnWritingStarted(modeInputEventArgs, dynamicInkId);
            Sytazo.Composition.Container.Current.Get<Sytazo.EventAggregator>().Publish("WritingStarted");
        }

        protected override void OnWritingCompleted(ModeInputEventArgs modeInputEventArgs, string dynamicInkInkId,
            Ink dynamicInkInk)
        {
            base.OnWritingCompleted(modeInputEventArgs, dynamicInkInkId, dynamicInkInk);
            Sytazo.Composition.Container.Current.Get<Sytazo.EventAggregator>().Publish("WritingCompleted");
        }
    }
}
