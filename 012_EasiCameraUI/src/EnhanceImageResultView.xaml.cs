/*
 * Shows the enhanced-image result on the current board slide. On load it takes the shared view
 * model from the container as its data context, rotates the image and the animation rectangle by
 * the slide's angle, and hides the slide's camera visual brushes. On unload it clears that context
 * and rotation. Root grid size changes copy the image's rendered size onto the element and let a
 * transform slide fit it. AddVisualBrushAnimation shrinks the rectangle and slides it toward a
 * screen edge chosen from the rotation, then hides it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using Sytazo.Composition;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using EasiCamera.Helpers;

namespace EasiCamera.UI
{
    /// <summary>
    /// Note:展台获取图片  图片增强结果界面
    /// </summary>
    public partial class EnhanceImageResultView : Element
    {
        private ImageDiscernViewModel _viewModel;

        public EnhanceImageResultView()
        {
            InitializeComponent();
            Loaded += EnhanceImageResultView_Loaded;
            Unloaded += EnhanceImageResultView_Unloaded;

            RootGrid.SizeChanged += RootGrid_SizeChanged;
        }

        /// <summary>
        /// The element takes the image's rendered size before adapting, so the slide fits it to the
        /// image's dimensions; without a transform slide only the size is updated.
        /// </summary>
        private void RootGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var slide = EC.BoardApi.CurrentSlide as TransformSlide;
            Width = EnhanceImage.RenderSize.Width;
            Height = EnhanceImage.RenderSize.Height;

            if (slide == null)
                return;

            slide.MakeElementAdaptToSlide(this);
        }

        /// <summary>
        /// Dropping the rotate transform lets the next load build a new one from the slide's angle
        /// at that time.
        /// </summary>
        private void EnhanceImageResultView_Unloaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = null;
            EnhanceImage.RenderTransform = null;
        }

        private void EnhanceImageResultView_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel = Container.Current.Get<ImageDiscernViewModel>();
            this.DataContext = _viewModel;
            var slide = EC.BoardApi.CurrentSlide as TransformSlide;
            var slideAngle = slide?.RotateAngle ?? 0;
            // A centred origin makes the image turn about its middle, matching the rotation
            // applied to the rectangle.
            EnhanceImage.RenderTransformOrigin = new Point(0.5, 0.5);
            EnhanceImage.RenderTransform = new RotateTransform(slideAngle);
            RectangleRotatoTransform.Angle = slideAngle;

            slide?.Elements.OfType<CameraVisualBrush>().ForEach(c => c.Visibility = Visibility.Hidden);

        }

        public void AddVisualBrushAnimation()
        {
            AnimationRecangle.Visibility = Visibility.Visible;
            //图像会比较小,窗口变化大
            var mainWidth = double.IsNaN(Application.Current.MainWindow.ActualWidth) || Math.Abs(Application.Current.MainWindow.ActualWidth) < 1 ? Application.Current.MainWindow.Width : Application.Current.MainWindow.ActualWidth;
            var mainHeight = double.IsNaN(Application.Current.MainWindow.ActualHeight) || Math.Abs(Application.Current.MainWindow.ActualHeight) < 1 ? Application.Current.MainWindow.Height : Application.Current.MainWindow.ActualHeight;

            // Adding 3600 keeps the remainder non-negative for angles down to -3600, and the cast
            // drops fractions; e.g. Rotation -90 gives 3510 % 360 = 270.
            var rotate = (int)(Rotation + 3600) % 360;
            //每旋转90度交换坐标
            var offsetXNum = rotate == 90 || rotate == 180 ? -1 : 1;
            var offsetYNum = rotate == 270 || rotate == 180 ? -1 : 1;
            // Any angle not a multiple of 180, such as 45, also takes this branch, so the X and Y
            // targets trade formulas.
            var changePosition = rotate % 180 != 0;//旋转90  270度

            if (AnimationRecangle != null)
            {
                // Width and height shrink from the current size to 30. The moves aim at half the
                // window less a margin (100 across, 35 down), divided by the board's content scale
                // to give board units; e.g. width 1920, scale 2, angle 0: X ends at -(960 - 100) /
                // 2 = -430.
                var animationDration = 0.6;

                //Width
                DoubleAnimation recatngleWitdhAnimation = new DoubleAnimation()
                {
                    Duration = TimeSpan.FromSeconds(animationDration),
                    From = AnimationRecangle.Width,
                    To = 30.0
                };
                //Height
                DoubleAnimation recatngleHeightAnimation = new DoubleAnimation()
                {
                    Duration = TimeSpan.FromSeconds(animationDration),
                    From = AnimationRecangle.Height,
                    To = 30.0
                };
                //X
                DoubleAnimation recatngleXAnimation = new DoubleAnimation()
                {
                    Duration = TimeSpan.FromSeconds(animationDration),
                    From = 0,
                    To = changePosition ? ((mainHeight / 2 - 35) / EC.BoardApi.Board.ContentScale) * offsetYNum : -(mainWidth / 2 - 100) / EC.BoardApi.Board.ContentScale * offsetXNum
                };
                //Y
                DoubleAnimation recatngleYAnimation = new DoubleAnimation()
                {
                    Duration = TimeSpan.FromSeconds(animationDration),
                    From = 0,
                    To = changePosition ? -(mainWidth / 2 - 100) / EC.BoardApi.Board.ContentScale * offsetXNum : (mainHeight / 2 - 35) / EC.BoardApi.Board.ContentScale * offsetYNum
                };

                Storyboard sboard = new Storyboard()
                {
                    Children = { recatngleWitdhAnimation }
                };
                Storyboard.SetTarget(recatngleWitdhAnimation, AnimationRecangle);
                Storyboard.SetTargetProperty(recatngleWitdhAnimation, new PropertyPath("Width"));
                sboard.Children.Add(recatngleHeightAnimation);
                Storyboard.SetTarget(recatngleHeightAnimation, AnimationRecangle);
                Storyboard.SetTargetProperty(recatngleHeightAnimation, new PropertyPath("Height"));
                sboard.Children.Add(recatngleXAnimation);
                Storyboard.SetTarget(recatngleXAnimation, AnimationRecangle);
                // This path needs the rectangle's RenderTransform to be a TransformGroup whose
                // second child is a TranslateTransform, or the animation cannot resolve its
                // target.
                Storyboard.SetTargetProperty(recatngleXAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(TranslateTransform.X)"));
                sboard.Children.Add(recatngleYAnimation);
                Storyboard.SetTarget(recatngleYAnimation, AnimationRecangle);
                Storyboard.SetTargetProperty(recatngleYAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(TranslateTransform.Y)"));
                // With FillBehavior.Stop the rectangle returns to its starting size and position
                // when the storyboard ends. Hiding it on completion keeps that jump back out of
                // view.
                sboard.Completed += Storyboard_Completed;
                sboard.FillBehavior = FillBehavior.Stop;

                sboard.Begin();
            }
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            AnimationRecangle.Visibility = Visibility.Hidden;
        }
    }
}
