/*
 * Shows a focus marker centred on a point over the adorned element. It pulses the marker's scale
 * from 1.5 down to 1.0 and back within 200 ms, then collapses it. The animation is built in the
 * constructor and starts on Loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace EasiCamera.UI
{
    public class FocusAdorner : EasiCameraAdorner
    {
        public FocusAdorner(FrameworkElement adornedElement, Point point) : base(adornedElement)
        {
            _point = point;
            _focusImage = new Image
            {
                Source = Application.Current.FindResource("Image.Focus") as ImageSource,
                Stretch = Stretch.None,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            // The margin offsets the top-left aligned image by half its source size so it is
            // centred on the point: a 40×40 image at (100,60) gets a margin of (80,40).
            _focusImage.Margin =
                new Thickness(
                    _point.X - (_focusImage.Source.Width) / 2,
                    _point.Y - (_focusImage.Source.Height) / 2, 0, 0);
            // Scaling about the centre keeps the marker centred on the point while it pulses.
            _focusImage.RenderTransformOrigin = new Point(0.5, 0.5);

            var transformGroup = new TransformGroup();
            // Starts enlarged; the keyframes shrink it to 1.0 at 100 ms and restore 1.5 at 200 ms.
            var scaleTransform = new ScaleTransform(1.5, 1.5);

            transformGroup.Children.Add(scaleTransform);
            _focusImage.RenderTransform = transformGroup;

            var doubleAnimationX = new DoubleAnimationUsingKeyFrames()
            {
                Duration = new Duration(TimeSpan.FromMilliseconds(200))
            };
            doubleAnimationX.KeyFrames.Add(
                new LinearDoubleKeyFrame()
                {
                    KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(100)),
                    Value = 1.0
                });
            doubleAnimationX.KeyFrames.Add(
                 new LinearDoubleKeyFrame()
                 {
                     KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(200)),
                     Value = 1.5
                 });

            var doubleAnimationY = new DoubleAnimationUsingKeyFrames()
            {
                Duration = new Duration(TimeSpan.FromMilliseconds(200))
            };
            doubleAnimationY.KeyFrames.Add(
                new LinearDoubleKeyFrame()
                {
                    KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(100)),
                    Value = 1.0
                });
            doubleAnimationY.KeyFrames.Add(
                 new LinearDoubleKeyFrame()
                 {
                     KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(200)),
                     Value = 1.5
                 });
            // The field initializer has already created _storyBoard before this constructor body
            // runs.
            _storyBoard.Children.Add(doubleAnimationX);
            _storyBoard.Children.Add(doubleAnimationY);

            Storyboard.SetTarget(doubleAnimationX, _focusImage);
            Storyboard.SetTarget(doubleAnimationY, _focusImage);
            // The paths address Children[0] of the TransformGroup, so the scale transform must
            // stay the first child.
            Storyboard.SetTargetProperty(doubleAnimationX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)"));
            Storyboard.SetTargetProperty(doubleAnimationY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)"));
            SetContent(_focusImage);
            Loaded += FocusAdorner_Loaded;
            // After the single pulse the image is collapsed but the adorner itself stays in the
            // layer.
            _storyBoard.Completed += _storyBoard_Completed;
        }

        private void _storyBoard_Completed(object sender, EventArgs e)
        {
            _focusImage.Visibility = Visibility.Collapsed;
        }

        private void FocusAdorner_Loaded(object sender, RoutedEventArgs e)
        {
            _storyBoard.Begin();
        }

        private Storyboard _storyBoard = new Storyboard();
        private Image _focusImage;
        private Point _point;
    }
}
