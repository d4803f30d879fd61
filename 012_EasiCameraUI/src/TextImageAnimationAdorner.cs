/*
 * Adds a tips image and bottom-aligned text to the tips grid, and owns an empty storyboard that
 * derived constructors fill. Loaded begins it only when it has children, so an adorner that adds
 * no animation runs nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace EasiCamera.UI
{
    internal class TextImageAnimationAdorner:ImageEnhanceTextTipsAnimationAdorner
    {
        protected Image TipsImage;
        protected Storyboard Storyboard;
        public TextImageAnimationAdorner(FrameworkElement adornedElement): base(adornedElement)
        {
            TipsImage = AdornerHelper.CreateTipsImage();
            TipsTextBlock.Margin = new Thickness(0,0,0,51);
            TipsTextBlock.VerticalAlignment = VerticalAlignment.Bottom;
            Grid.Children.Add(TipsImage);

            Storyboard = new Storyboard();
            Loaded += TextImageAdorner_Loaded;
        }

        private void TextImageAdorner_Loaded(object sender, RoutedEventArgs e)
        {
            if (Storyboard.Children.Count > 0)
            {
                Storyboard.Begin();
            }
        }
    }
}
