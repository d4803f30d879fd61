/*
 * Shows a search notice at the bottom of the tips grid, a smaller handwriting tip, and an image
 * animated by AdornerHelper's search storyboard, which the inherited Loaded handler starts.
 */
using System.Windows.Controls;

namespace EasiCamera.UI
{
    class SearchCompositionAnimationAdorner : TextAndImageAnimationAdorner
    {
        TextBlock _smallTipTextBlock;
        public SearchCompositionAnimationAdorner(System.Windows.FrameworkElement adornedElement) : base(adornedElement)
        {
            TipsTextBlock.Text = Sytazo.Windows.Localization.Lang.Get("Lang.ImageEnhance.SearchNotice1") ?? "";
            TipsTextBlock.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            TipsTextBlock.Margin = new System.Windows.Thickness(0, 0, 0, 51);

            // A second, smaller text block added to the same grid as the main tip.
            _smallTipTextBlock = AdornerHelper.GetSmallWhiteTipsTextBlock();
            _smallTipTextBlock.Text = Sytazo.Windows.Localization.Lang.Get("Lang.ImageEnhance.UseHandwritingTip") ?? "";

            Grid.Children.Add(_smallTipTextBlock);

            // Fills the inherited storyboard so Loaded finds children and begins it.
            AdornerHelper.SetSearchStoryBoard(Storyboard, TipsImage);
        }
    }
}
