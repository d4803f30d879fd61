/*
 * Builds the shared layout of the tips adorners: a root grid from AdornerHelper holding the
 * gradient tips grid and the given toolbar. The toolbar is added after the grid, so it draws on
 * top. Derived classes fill Grid and Toolbar, and a null toolbar throws ArgumentNullException.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace EasiCamera.UI
{
    internal class TipsAnimationAdorner:AnimationAdornerBase
    {
        protected Grid Grid;
        protected StackPanel Toolbar;

        public TipsAnimationAdorner(FrameworkElement adornedElement, StackPanel toolbarPanel) : base(adornedElement)
        {
            if (toolbarPanel == null)
            {
                throw new ArgumentNullException(nameof(toolbarPanel));
            }
            Grid rootGrid = AdornerHelper.GetRootGrid();
            Grid = AdornerHelper.GetLinearGradientGrid();
            rootGrid.Children.Add(Grid);

            Toolbar = toolbarPanel;
            rootGrid.Children.Add(Toolbar);

            VisualCollection.Add(rootGrid);
        }
    }
}
