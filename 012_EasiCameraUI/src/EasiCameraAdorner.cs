/*
 * Adorner that hosts arbitrary UI elements as its own visual children and stretches each one over
 * the adorned area.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace EasiCamera.UI
{
    public class EasiCameraAdorner : Adorner
    {
        public EasiCameraAdorner(FrameworkElement adornedElement) : base(adornedElement)
        {
            VisualCollection = new VisualCollection(this);
        }

        protected VisualCollection VisualCollection;
        public AdornerLayer AdornerLayer;

        /// <summary>
        /// Adorner has no children of its own, so these overrides expose the collection to WPF
        /// layout and rendering.
        /// </summary>
        protected override int VisualChildrenCount => VisualCollection.Count;

        protected override Visual GetVisualChild(int index)
        {
            return VisualCollection[index];
        }

        /// <summary>
        /// Every FrameworkElement child gets the full final size from the origin; other visuals are
        /// not arranged.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var baseResult = base.ArrangeOverride(finalSize);
            if (VisualCollection.Count > 0)
            {
                foreach (Visual visual in VisualCollection)
                {
                    (visual as FrameworkElement)?.Arrange(new Rect(finalSize));
                }
            }
            return baseResult;
        }

        public void SetContent(UIElement uiElement)
        {

            VisualCollection.Add(uiElement);
        }
    }
}
