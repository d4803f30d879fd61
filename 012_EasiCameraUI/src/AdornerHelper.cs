/*
 * Builds and manages tip overlays on the board's slide view. Adorners are attached to and removed
 * from the adorner layer of the first SlideViewbox found under the board. Factory methods return
 * new, unparented grids, text blocks, images, animation elements and animations with fixed sizes
 * and margins, which callers compose into a tip. SetSearchStoryBoard both restyles the given image
 * and fills the given storyboard, but leaves starting it to the caller. On removal, animated
 * adorners receive their layer so they can play a disappear animation instead of being dropped at
 * once.
 */
using Sytazo.Paint;
using Sytazo.Paint.Framework;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using EasiCamera.Util;
using EasiCamera.UI.Controls_;

namespace EasiCamera.UI
{
    public static class AdornerHelper
    {
        #region Adorner实现
        /// <summary>
        /// Looks up the slide viewbox and its layer on every call, so the adorner goes onto
        /// whichever layer currently hosts that viewbox.
        /// </summary>
        public static void AddTipAdorner(Adorner adorner)
        {
            //先从标注层中取出
            SlideViewbox slideViewbox = VisualHelper.FindVisualDescendant<SlideViewbox>(EC.BoardApi.Board);
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(slideViewbox);
            // 添加装饰层
            layer.Add(adorner);
        }

        /// <summary>
        /// Clears every adorner on the slide viewbox, including ones not added through
        /// AddTipAdorner, and returns quietly when there is no layer or nothing to clear.
        /// </summary>
        public static void RemoveTipsAdorner()
        {
            SlideViewbox slideViewbox = VisualHelper.FindVisualDescendant<SlideViewbox>(EC.BoardApi.Board);
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(slideViewbox);
            if (layer == null)
            {
                return;
            }
            // GetAdorners returns null when the element has no adorners, which is why null is
            // checked alongside an empty array.
            Adorner[] adorners = layer.GetAdorners(slideViewbox);
            if (adorners == null || adorners.Length == 0)
            {
                return;
            }
            foreach (var item in adorners)
            {
                if (item is AnimationAdornerBase)
                {
                    // Animated adorners are not removed here; they get the layer reference first
                    // and then start their disappear animation, so what happens afterwards is left
                    // to that class.
                    var animationAdorner = item as AnimationAdornerBase;
                    animationAdorner.AdornerLayer = layer;
                    animationAdorner.StartDisappearAnimation();
                }
                else
                {
                    // Adorners without a disappear animation are taken off the layer immediately.
                    layer.Remove(item);
                }
            }
        }
        #endregion

        /// <summary>
        /// The width resource is unboxed with a direct cast, so it must hold a double; FindResource
        /// throws if either key is missing. The height is fixed at 300.
        /// </summary>
        public static Grid GetLinearGradientGrid()
        {
            // The "as" cast yields null when the resource is not a LinearGradientBrush, which
            // leaves the grid without a background.
            LinearGradientBrush linearGradientBrush = Application.Current.FindResource("LinearGradientBrush") as LinearGradientBrush;
            return new System.Windows.Controls.Grid()
            {
                Width = (double)Application.Current.FindResource("Ui.ImageEnhance.linearGradientGrid.Width"),
                Height = 300,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Background = linearGradientBrush
            };
        }

        public static Grid GetRootGrid()
        {
            return new System.Windows.Controls.Grid()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                Background = Brushes.Transparent
            };
        }
        /// <summary>
        /// Large 48-point line; the 30 top margin shifts it slightly below the centre.
        /// </summary>
        public static TextBlock GetWhiteTipsTextBlock()
        {
            return new System.Windows.Controls.TextBlock()
            {
                Foreground = Brushes.White,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = 48,
                Margin = new Thickness(0, 30, 0, 0)
            };
        }
        /// <summary>
        /// Secondary 18-point line; the 240 top margin pushes it well below the larger text, which
        /// is also centred.
        /// </summary>
        public static TextBlock GetSmallWhiteTipsTextBlock()
        {
            return new System.Windows.Controls.TextBlock()
            {
                Foreground = Brushes.White,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = 18,
                Margin = new Thickness(0, 240, 0, 0)
            };
        }

        /// <summary>
        /// Top-aligned 120 by 120 with a 51 top margin, the same slot as the two circle helpers
        /// below, so either can fill that place.
        /// </summary>
        public static System.Windows.Controls.Image CreateTipsImage()
        {
            System.Windows.Controls.Image tipsImage = new System.Windows.Controls.Image()
            {
                Width = 120,
                Height = 120,
                Margin = new Thickness(0, 51, 0, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
            };
            return tipsImage;
        }

        public static void SetSearchStoryBoard(Storyboard storyboard, System.Windows.Controls.Image tipImage)
        {
            // Two clockwise half arcs of radius 44.5 trace a full circle, from (-44.5, 0) to
            // (44.5, 0) and back. With a 2-second duration and endless repeat, the image circles
            // once every 2 seconds.
            PathFigure pathFigure = new PathFigure
            {
                StartPoint = new Point(-44.5, 0),
                Segments = new PathSegmentCollection
                    {
                        new ArcSegment(
                            new Point(44.5, 0), //终点
                            new Size(44.5, 44.5), //半径
                            0, true,
                            SweepDirection.Clockwise,
                            false),
                        new ArcSegment(
                            new Point(-44.5, 0),//终点
                            new Size(44.5, 44.5), //半径
                            0, true,
                            SweepDirection.Clockwise,
                            false)
                    }
            };
            // Both animations sample the same figures, so X and Y stay on one circle in step.
            var pathFigures = new PathFigureCollection { pathFigure };
            //X坐标动画
            var xAnimation = new DoubleAnimationUsingPath()
            {
                BeginTime = TimeSpan.Zero,
                Duration = new Duration(TimeSpan.FromSeconds(2)),
                PathGeometry = new PathGeometry(pathFigures),
                Source = PathAnimationSource.X
            };
            //Y坐标动画
            var yAnimation = new DoubleAnimationUsingPath()
            {
                BeginTime = TimeSpan.Zero,
                Duration = new Duration(TimeSpan.FromSeconds(2)),
                PathGeometry = new PathGeometry(pathFigures),
                Source = PathAnimationSource.Y
            };
            #region story动画属性

            // Shrinks the image to 94 by 94, overriding the 120 set by CreateTipsImage.
            tipImage.Width = 94;
            tipImage.Height = 94;
            tipImage.HorizontalAlignment = HorizontalAlignment.Center;
            tipImage.Source = Application.Current.FindResource("Image.Enhance.Search") as ImageSource;
            // The order of the children matters: the property paths below address Children[3], so
            // the TranslateTransform must stay fourth.
            var transformGroup = new TransformGroup();
            transformGroup.Children.Add(new ScaleTransform(1, 1));
            transformGroup.Children.Add(new SkewTransform(0, 0));
            transformGroup.Children.Add(new RotateTransform(0));
            transformGroup.Children.Add(new TranslateTransform(0, 0));
            tipImage.RenderTransform = transformGroup;
            //设置动画属性
            storyboard.RepeatBehavior = RepeatBehavior.Forever;
            storyboard.Children.Add(xAnimation);
            storyboard.Children.Add(yAnimation);
            Storyboard.SetTarget(xAnimation, tipImage);
            Storyboard.SetTarget(yAnimation, tipImage);
            // The path values drive the translate offsets, so the image circles around its
            // laid-out position rather than moving to absolute coordinates.
            Storyboard.SetTargetProperty(xAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.X)"));
            Storyboard.SetTargetProperty(yAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.Y)"));
            #endregion
        }

        /// <summary>
        /// 获取线性渐变动画
        /// </summary>
        /// <param name="totalTime">动画持续时间</param>
        /// <returns></returns>
        public static DoubleAnimation GetDoubleAnimation(double totalTime)
        {
            // Runs from 0 to 100 over totalTime seconds; for example, totalTime 2.5 gives 40 units
            // per second.
            return new DoubleAnimation()
            {
                From = 0,
                To = 0 + 100,
                Duration = TimeSpan.FromSeconds(totalTime),
            };
        }

        /// <summary>
        /// 获取角度动画
        /// </summary>
        /// <param name="totalTime">动画持续时间</param>
        /// <returns></returns>
        public static DoubleAnimation GetAngleAnimation(double totalTime)
        {
            // One full turn from 0 to 360 degrees; for example, totalTime 4 gives 90 degrees per
            // second.
            return new DoubleAnimation()
            {
                From = 0,
                To = 0 + 360,
                Duration = TimeSpan.FromSeconds(totalTime),
            };
        }

        /// <summary>
        /// Same size, alignment and 51 top margin as CreateTipsImage, so the animation sits where
        /// the tip image would.
        /// </summary>
        public static CirCleAnimationElement GetCirCleAnimationElement()
        {
            CirCleAnimationElement cirCleAnimationElement = new CirCleAnimationElement()
            {
                Width = 120,
                Height = 120,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Margin = new Thickness(0, 51, 0, 0)
            };

            return cirCleAnimationElement;
        }

        public static CircleAnimationControl GetCirCleAnimationControl()
        {
            // Matches the geometry of GetCirCleAnimationElement, so the two are interchangeable in
            // the layout.
            CircleAnimationControl circleAnimationControl = new CircleAnimationControl()
            {
                Width = 120,
                Height = 120,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Margin = new Thickness(0, 51, 0, 0)
            };
            return circleAnimationControl;
        }
    }
}
