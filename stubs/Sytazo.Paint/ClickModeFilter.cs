// Stand-in for the maker's ink-board click filter (Sytazo.Windows.Input): only the members EasiCamera calls; it draws nothing.
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls;
using Sytazo.Paint.Inks;

namespace Sytazo.Windows.Input
{
    public enum ElementHitTestLevel
    {
        Board,
        Visual
    }

    public static class ElementHitTester
    {
        /// <summary>
        /// The topmost element of the slide whose bounds, grown by tolerance, hold the point.
        /// </summary>
        public static Element HitElement(Slide slide, Point position, double tolerance, ElementHitTestLevel level)
        {
            return slide?.Elements.LastOrDefault(e =>
            {
                var bounds = e.Bounds;
                bounds.Inflate(tolerance, tolerance);
                return bounds.Contains(position);
            });
        }
    }

    /// <summary>
    /// Watches the input of the board's current mode and tells which element a tap hit; a subclass
    /// may click a button there and keep the mode from acting on that input.
    /// </summary>
    public abstract class ClickModeFilter
    {
        public Mode CurrentMode { get; set; }

        public Slide CurrentSlide { get; set; }

        public bool IsCurrentModeEnabled { get; set; } = true;

        /// <summary>
        /// The interactive button that is, or is inside, the element hit at the point.
        /// </summary>
        public static InteractiveButton HitInteractiveButton(Slide slide, Point position, ElementHitTestLevel level)
        {
            var element = ElementHitTester.HitElement(slide, position, 0.0, level);
            return element?.Content as InteractiveButton;
        }

        protected void PerformClick(InteractiveButton button)
        {
            button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, button));
        }

        protected virtual void OnElementClicked(ModeInputEventArgs e)
        {
        }

        protected virtual void OnWholeProgressCompleted()
        {
        }
    }
}
