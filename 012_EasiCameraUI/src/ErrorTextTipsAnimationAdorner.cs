/*
 * Shows the given error near the top of the tips grid and a second localized notice near the
 * bottom, each 90 units from its edge.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EasiCamera.UI
{
    class ErrorTextTipsAnimationAdorner : CompositionCorrectionTextTipsAnimationAdorner
    {
        public ErrorTextTipsAnimationAdorner(FrameworkElement adornedElement, string error) : base(adornedElement)
        {
            TipsTextBlock.Text = error;
            TipsTextBlock.VerticalAlignment = VerticalAlignment.Top;
            TipsTextBlock.Margin = new Thickness(0, 90, 0, 0);

            // If Lang.Get returns null, the ?? fallback gives the notice empty text.
            TextBlock locationTextBlock = new TextBlock()
            {
                Foreground = Brushes.White,
                FontSize = 36,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
                Margin = new Thickness(0, 0, 0, 90),
                Text = Sytazo.Windows.Localization.Lang.Get("Lang.ImageEnhance.PrepareSearchNotice2") ?? ""
            };

            Grid.Children.Add(locationTextBlock);
        }
    }
}
