/*
 * Adds a white tips text block from AdornerHelper to the inherited grid, so subclasses only set
 * its text and placement.
 */
using System.Windows.Controls;

namespace EasiCamera.UI
{
    class CompositionCorrectionTextTipsAnimationAdorner : TipsAnimationAdornerWithoutToolBar
    {
        protected TextBlock TipsTextBlock;

        public CompositionCorrectionTextTipsAnimationAdorner(System.Windows.FrameworkElement adornedElement) : base(adornedElement)
        {
            TipsTextBlock = AdornerHelper.GetWhiteTipsTextBlock();
            Grid.Children.Add(TipsTextBlock);
        }
    }
}
