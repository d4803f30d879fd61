/*
 * Adds a white tips text block to the tips grid and passes the exit toolbar to the base. The grid
 * already exists at this point because the base constructor builds it first.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasiCamera.UI
{
    internal class ImageEnhanceTextTipsAnimationAdorner: TipsAnimationAdorner
    {
        protected TextBlock TipsTextBlock;
        public ImageEnhanceTextTipsAnimationAdorner(FrameworkElement adornedElement): base(adornedElement,EnhanceToolbar.CreateToolbar())
        {
            TipsTextBlock = AdornerHelper.GetWhiteTipsTextBlock();
            Grid.Children.Add(TipsTextBlock);
        }
    }
}
