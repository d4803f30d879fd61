/*
 * Shows the given error near the top of the tips grid and a second localized notice near the
 * bottom, each 90 units from its edge; if Lang.Get returns null, the notice is empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EasiCamera.UI
{
    class NoEnglishErrorTipsAnimationAdorner : CompositionCorrectionTextTipsAnimationAdorner
    {
        public NoEnglishErrorTipsAnimationAdorner(FrameworkElement adornedElement, string error) : base(adornedElement)
        {
            TipsTextBlock.Text = error;
            TipsTextBlock.VerticalAlignment = VerticalAlignment.Top;
            TipsTextBlock.Margin = new Thickness(0, 90, 0, 0);

            // Same layout as the top text but anchored to the bottom, with the 90-unit margin on
            // the bottom side.
            TextBlock locationTextBlock = new TextBlock()
            {
                Foreground = Brushes.White,
                FontSize = 36,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
                Margin = new Thickness(0, 0, 0, 90),
                Text = Sytazo.Windows.Localization.Lang.Get("Lang.ImageEnhance.PleaseUseEnglishComposition") ?? ""
            };

            Grid.Children.Add(locationTextBlock);
        }
    }
}
