/*
 * Adds an image and a storyboard to the tips grid, moves the text to the bottom, and plays the
 * storyboard once the adorner loads. Subclasses fill the storyboard in their constructors, which
 * finish before Loaded.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace EasiCamera.UI
{
    class TextAndImageAnimationAdorner : CompositionCorrectionTextTipsAnimationAdorner
    {
        protected Image TipsImage;

        protected Storyboard Storyboard;

        public TextAndImageAnimationAdorner(System.Windows.FrameworkElement adornedElement) : base(adornedElement)
        {
            TipsImage = AdornerHelper.CreateTipsImage();
            TipsTextBlock.Margin = new System.Windows.Thickness(0, 0, 0, 51);
            TipsTextBlock.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;

            Grid.Children.Add(TipsImage);
            Storyboard = new Storyboard();

            Loaded += TextImageAdorner_Loaded;
        }

        private void TextImageAdorner_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // An empty storyboard is not begun, so subclasses without animation just show static
            // content.
            if (Storyboard.Children.Count > 0)
            {
                Storyboard.Begin();
            }
        }
    }
}
