/*
 * Builds a centred border with a 6-unit accent outline, sized as a fraction of the main window.
 * Once loaded, its opacity pulses between 0.3 and 1 without end.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace EasiCamera.UI
{
    public class GradientColorBorder: Border
    {
        protected Storyboard Storyboard;
        public GradientColorBorder(double interval,double widthRatio,double heightRatio)
        {
            Storyboard = new Storyboard();
            // The window size is truncated before scaling: a width of 1920.7 with widthRatio 0.5
            // gives 960. The size is read once here, so later window resizes leave it unchanged.
            Height = ((int) Application.Current.MainWindow.ActualHeight)*heightRatio;
            Width = ((int) Application.Current.MainWindow.ActualWidth)*widthRatio;
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
            BorderThickness = new Thickness(6);
            BorderBrush = Application.Current.FindResource("Background.ButtonChecked") as SolidColorBrush;
            // AutoReverse makes each full pulse take twice the interval. With interval 1, opacity
            // goes from 0.3 to 1 in one second and back in the next.
            var doubleAnimation = new DoubleAnimation
            {
                From=0.3,
                To=1,
                RepeatBehavior = RepeatBehavior.Forever,
                Duration = TimeSpan.FromSeconds(interval),
                AutoReverse = true
            };
            Storyboard.Children.Add(doubleAnimation);
            Storyboard.SetTarget(doubleAnimation,this);
            Storyboard.SetTargetProperty(doubleAnimation,new PropertyPath(OpacityProperty));
            Loaded += GradientColorBorder_Loaded;
        }

        private void GradientColorBorder_Loaded(object sender, RoutedEventArgs e)
        {
            if (Storyboard != null)
            {
                Storyboard.Stop();
                Storyboard.Begin();
            }
        }
    }
}
