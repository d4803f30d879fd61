/*
 * An adorner whose only visual child is a single panel, either the one passed in or a new Grid. It
 * exposes that panel's children, so callers add content to the panel. ArrangeOverride gives the
 * panel the full size of the adorned element.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;

namespace EasiCamera.Shell.Diagnostics
{
    public class PanelAdorner : Adorner
    {
        public PanelAdorner([NotNull] UIElement adornedElement, Panel panel = null) : base(adornedElement)
        {
            // The collection names this adorner as both the visual and the logical parent of the
            // panel.
            _children = new UIElementCollection(this, this)
            {
                (_panel = panel ?? new Grid())
            };
        }

        private readonly UIElementCollection _children;
        private readonly Panel _panel;

        public UIElementCollection Children => _panel.Children;

        protected override int VisualChildrenCount => _children.Count;

        protected override Visual GetVisualChild(int index)
        {
            return _children[index];
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _children.OfType<UIElement>().FirstOrDefault()?.Arrange(new Rect(finalSize));

            return finalSize;
        }
    }
}
