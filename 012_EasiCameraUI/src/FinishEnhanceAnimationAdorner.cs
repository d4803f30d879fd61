/*
 * Shows the finished tip: a white ring with an image that slides up inside it, above the localized
 * finish text. The storyboard runs once when the adorner loads and holds its end state. When it
 * completes, the whole tips grid is hidden while the toolbar stays visible.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Sytazo.Windows.Localization;

namespace EasiCamera.UI
{
    /// <summary>
    ///  完成动效
    /// </summary>
    internal class FinishEnhanceAnimationAdorner : TextImageAnimationAdorner
    {
        public FinishEnhanceAnimationAdorner(FrameworkElement adornedElement) : base(adornedElement)
        {
            HasAppearAnimation = true;
            TotalTime = 1.5;

            TipsTextBlock.Text = Lang.Get("Lang.ImageEnhance.FinishEnhanceNotice1") ?? "";

            // Corner radii of 120 exceed half the 120-unit size, so the rectangle draws as a
            // circle with a 6-unit white stroke, 51 units from the top.
            Rectangle rectangle = new Rectangle
            {
                RadiusX = 120,
                RadiusY = 120,
                Width = 120,
                Height = 120,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 51, 0, 0),
                Stroke = System.Windows.Media.Brushes.White,
                StrokeThickness = 6
            };


            Grid.Children.Add(rectangle);

            TipsImage.Source = Application.Current.FindResource("Image.EnhanceImageResultView.FinishEnhance") as
                System.Windows.Media.DrawingImage;
            TipsImage.Width = 60;
            TipsImage.Height = 44;

            // Runs for TotalTime minus 0.8, which is 0.7 seconds, moving the image's top margin
            // from 110 to 89.
            ThicknessAnimation thicknessAnimation = new ThicknessAnimation
            {
                From = new Thickness(0, 110, 0, 0),
                To = new Thickness(0, 89, 0, 0),
                Duration = TimeSpan.FromSeconds(TotalTime - 0.8)
            };
            Storyboard.SetTarget(thicknessAnimation, TipsImage);
            Storyboard.SetTargetProperty(thicknessAnimation, new PropertyPath(MarginProperty));

            Storyboard.FillBehavior = FillBehavior.HoldEnd;
            Storyboard.RepeatBehavior = new RepeatBehavior(1);
            Storyboard.Children.Add(thicknessAnimation);
            Storyboard.Completed += Storyboard_Completed;
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // Hidden rather than Collapsed keeps the grid's layout space.
            Grid.Visibility = Visibility.Hidden;
        }

    }
}
