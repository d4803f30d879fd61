/*
 * Shows a completion image inside a white circle outline above the tip text, slides the image up
 * once, then hides the grid. The image margin animates from top 110 to 89 over TotalTime minus
 * 0.8, which is 0.7 seconds, played one time. When the storyboard completes, the grid is
 * collapsed, so no tip stays visible.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Controls;

namespace EasiCamera.UI
{
    class FinishCorrectCompositionAnimationAdorner : TextAndImageAnimationAdorner
    {
        public FinishCorrectCompositionAnimationAdorner(FrameworkElement adornedElement, string text) : base(adornedElement)
        {

            HasAppearAnimation = true;

            TotalTime = 1.5;

            TipsTextBlock.Text = text;

            // Corner radii of 120 on a 120x120 square are clamped to half its size, so it draws a
            // circle with a 6-unit white stroke.
            Rectangle rectangle = new Rectangle()
            {
                RadiusX = 120,
                RadiusY = 120,
                Width = 120,
                Height = 120,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 51, 0, 0),
                Stroke = Brushes.White,
                StrokeThickness = 6
            };

            Grid.Children.Add(rectangle);

            // The as cast leaves Source null if the resource is not a DrawingImage.
            TipsImage.Source = Application.Current.FindResource("Image.EnhanceImageResultView.FinishEnhance") as DrawingImage;
            TipsImage.Width = 60;
            TipsImage.Height = 44;

            ThicknessAnimation thicknessAnimation = new ThicknessAnimation()
            {
                From = new Thickness(0, 110, 0, 0),
                To = new Thickness(0, 89, 0, 0),
                Duration = TimeSpan.FromSeconds(TotalTime - 0.8)
            };

            Storyboard.SetTarget(thicknessAnimation, TipsImage);
            Storyboard.SetTargetProperty(thicknessAnimation, new PropertyPath("Margin"));

            Storyboard.FillBehavior = FillBehavior.HoldEnd;
            // One play with HoldEnd keeps the image at the top margin of 89 until the grid is
            // collapsed.
            Storyboard.RepeatBehavior = new RepeatBehavior(1);

            Storyboard.Children.Add(thicknessAnimation);

            // Completion collapses the whole grid, including text, circle and image.
            Storyboard.Completed += Storyboard_Completed;
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            Grid.Visibility = Visibility.Collapsed;
        }
    }
}
