/*
 * Places a gradient grid from AdornerHelper inside a root grid and adds the root as this adorner's
 * visual.
 */
using System.Windows.Controls;

namespace EasiCamera.UI
{
    class TipsAnimationAdornerWithoutToolBar : AnimationAdornerBase
    {
        /// <summary>
        /// Content area that subclasses add their tip elements to.
        /// </summary>
        protected Grid Grid;

        public TipsAnimationAdornerWithoutToolBar(System.Windows.FrameworkElement adornedElement) : base(adornedElement)
        {
            Grid rootGrid = AdornerHelper.GetRootGrid();

            Grid = AdornerHelper.GetLinearGradientGrid();

            rootGrid.Children.Add(Grid);
            VisualCollection.Add(rootGrid);   
        }
    }
}
