/*
 * A borderless, transparent, always-on-top window that never takes focus and lets the mouse pass
 * through it. It shows a dragged element either as a live VisualBrush snapshot or as the element
 * itself. Dispose chooses how to close from ClosingAnimationType: a combined move, grow and fade
 * storyboard, a fade only, or an immediate Close. Every path then stores a DPI-scaled Bound and
 * raises OnDisposed with the unscaled rectangle. DragDropExtension keeps such a window inside a
 * drag data object under a fixed format name, so a drop target can read it back and dispose it.
 */
namespace Sytazo.Windows.Interactions {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;

    public class DragDropWindow : Window, IDisposableExension, IDisposable {
        public AnimationType ClosingAnimationType { get; set; }

        /// <summary>
        /// Set asVisualBrush to false to move content into the window itself; true leaves content
        /// where it is and shows a painted copy.
        /// </summary>
        public DragDropWindow(FrameworkElement content, bool asVisualBrush = true) {
            // 去除窗口外框
            this.WindowStyle = WindowStyle.None;

            // 允许透明
            this.AllowsTransparency = true;

            // 背景透明,不截获鼠标
            this.Background = null;

            // 窗口不可命中
            this.IsHitTestVisible = false;

            // 窗口置顶
            this.Topmost = true;

            // 窗口不在任务栏显示
            this.ShowInTaskbar = false;

            // 窗口透明度
            this.Opacity = 0.7;

            // 显示时不激活窗口
            this.ShowActivated = false;

            // 窗口尺寸自适应内容
            this.SizeToContent = SizeToContent.WidthAndHeight;

            FrameworkElement windowContent;

            // 根据提供布尔值确认窗体内部布局
            if (asVisualBrush) {
                // [修改] 拖动RibbonTabControl时的一些界面残留
                Rectangle rectangle = new Rectangle();
                // The rectangle takes the element's current rendered size, so the element must
                // already be laid out. An element that has not been measured yet has an
                // ActualWidth and ActualHeight of 0, and the rectangle would have no size.
                rectangle.Width = content.ActualWidth;
                rectangle.Height = content.ActualHeight;
                // A VisualBrush draws the source element live, so changes to the original still
                // show in the preview while it is dragged.
                rectangle.Fill = new VisualBrush(content);
                windowContent = rectangle;
            }
            else {
                windowContent = content;
            }

            this.Content = windowContent;

            // The native handle exists only once SourceInitialized fires. The existing extended
            // style is ORed with WS_EX_LAYERED and WS_EX_TRANSPARENT, which keeps the other style
            // bits and makes the window pass mouse input through to whatever lies below it.
            this.SourceInitialized += delegate {
                HwndSource hwndTarget = (HwndSource)PresentationSource.FromVisual(this);
                if (hwndTarget != null) {
                    IntPtr handle = hwndTarget.Handle;
                    int exStyle = Sytazo.Windows.Native.Win32.GetWindowLong(handle, Sytazo.Windows.Native.Win32.GWL_EXSTYLE);
                    Sytazo.Windows.Native.Win32.SetWindowLong(handle, Sytazo.Windows.Native.Win32.GWL_EXSTYLE, exStyle | Sytazo.Windows.Native.Win32.WS_EX_LAYERED |
                        Sytazo.Windows.Native.Win32.WS_EX_TRANSPARENT);
                }

            };
        }

        /// <summary>
        /// Set at the start of Dispose. ItemsDragBehavior reads it after a drag so that it does not
        /// close a window that a drop target is already closing with an animation.
        /// </summary>
        public bool IsDisposing { get; set; }

        #region Closing Animation

        /// <summary>
        /// Receives the window's Left, Top, Width and Height in WPF units, while Bound holds the
        /// same rectangle multiplied by the DPI factors.
        /// </summary>
        public event Action<Rect> OnDisposed;

        public Rect Bound { get; set; }

        // 释放当前窗口
        public void Dispose() {
            IsDisposing = true;
            // Both animated paths return here and leave closing to Storyboard_Completed. Any other
            // ClosingAnimationType value closes at once below.
            if (ClosingAnimationType == AnimationType.All) {
                this.CloseWithAllAnimations();
                return;
            }

            if (ClosingAnimationType == AnimationType.OnlyOpacity) {
                this.CloseWithOpacityAnimation();
                return;
            }

            this.Close();
            var dpi = this.GetSystemDpi();
            // Left, Top, Width and Height are read after Close. Each is multiplied by the factor
            // from GetSystemDpi: for example, a Left of 100 with a FactorX of 1.5 gives a Bound.X
            // of 150.
            Bound = new Rect(this.Left * dpi.FactorX, this.Top * dpi.FactorY,  this.Width * dpi.FactorX, this.Height * dpi.FactorY);
            OnDisposed?.Invoke(new Rect(Left, Top, Width, Height));
        }

        // 使用位置,大小,透明度等三种动画关闭
        private void CloseWithAllAnimations() {
            // 位置动画
            Storyboard positionStoryboard = this.PositionAnimation(0.5, 0.5, 150);

            // 大小和透明度动画
            Storyboard sizeAndOpacityStoryboard = this.SizeAndOpacityAnimation(3, 3, 250);
            // The position storyboard lasts 150 ms, so this delay makes resize and fade start only
            // after the move ends. The whole close takes 400 ms.
            sizeAndOpacityStoryboard.BeginTime = TimeSpan.FromMilliseconds(150);

            // Grouping both storyboards under one parent means its Completed event fires once,
            // after the later child ends, so the window closes only once.
            Storyboard allAnimations = new Storyboard() { Children = { positionStoryboard, sizeAndOpacityStoryboard } };
            allAnimations.Completed += Storyboard_Completed;

            allAnimations.Begin();
        }

        // 使用透明度动画关闭
        private void CloseWithOpacityAnimation() {
            // The fade targets the window's content rather than the window, so the window keeps
            // its own 0.7 opacity while the content fades from its current value to 0 over 500 ms.
            DoubleAnimation opacityAnimation = new DoubleAnimation {
                To = 0,
                Duration = TimeSpan.FromMilliseconds(500),
                EasingFunction = new QuadraticEase()
            };
            Storyboard.SetTarget(opacityAnimation, (FrameworkElement)this.Content);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(nameof(Opacity)));
            Storyboard opacityStoryboard = new Storyboard { Children = { opacityAnimation } };
            opacityStoryboard.Completed += Storyboard_Completed;

            opacityStoryboard.Begin();
        }

        private void Storyboard_Completed(object sender, EventArgs e) {
            // Same close-then-report sequence as the immediate path in Dispose, run after the
            // animation has finished.
            this.Close();
            var dpi = this.GetSystemDpi();
            Bound = new Rect(this.Left * dpi.FactorX, this.Top * dpi.FactorY,  this.Width * dpi.FactorX, this.Height * dpi.FactorY);
            OnDisposed?.Invoke(new Rect(Left, Top, Width, Height));
        }

        /// <summary>
        /// Each offset is a fraction of the window's size. For example, with Left 200, ActualWidth
        /// 100 and widthOffest 0.5, the window moves to a Left of 150. Only the horizontal move
        /// uses BackEase; the vertical move is linear. HoldEnd keeps the final position until the
        /// window closes.
        /// </summary>
        private Storyboard PositionAnimation(double widthOffest, double heightOffest, int milliseseconds) {
            // 位置动画
            DoubleAnimation leftAnimation = new DoubleAnimation {
                From = this.Left,
                To = this.Left - widthOffest * ActualWidth,
                Duration = TimeSpan.FromMilliseconds(milliseseconds),
                EasingFunction = new BackEase(),
                FillBehavior = FillBehavior.HoldEnd
            };
            Storyboard.SetTarget(leftAnimation, this);
            Storyboard.SetTargetProperty(leftAnimation, new PropertyPath(nameof(Left)));

            DoubleAnimation topAnimation = new DoubleAnimation {
                From = this.Top,
                To = this.Top - heightOffest * ActualHeight,
                Duration = TimeSpan.FromMilliseconds(milliseseconds),
                FillBehavior = FillBehavior.HoldEnd
            };
            Storyboard.SetTarget(topAnimation, this);
            Storyboard.SetTargetProperty(topAnimation, new PropertyPath(nameof(Top)));

            return new Storyboard { Children = { leftAnimation, topAnimation } };
        }

        private Storyboard SizeAndOpacityAnimation(double widthScale, double heightScale, int milliseconds) {
            // The target size is the scale factor times the window's actual size, applied to the
            // content. For example, with ActualWidth 120 and widthScale 3, the content grows to a
            // width of 360.
            DoubleAnimation widthAnimation = new DoubleAnimation {
                To = widthScale * ActualWidth,
                Duration = TimeSpan.FromMilliseconds(milliseconds),
                EasingFunction = new CubicEase()
            };
            Storyboard.SetTarget(widthAnimation, (FrameworkElement)this.Content);
            Storyboard.SetTargetProperty(widthAnimation, new PropertyPath(nameof(Width)));

            DoubleAnimation heightAnimation = new DoubleAnimation {
                To = heightScale * ActualHeight,

                Duration = TimeSpan.FromMilliseconds(milliseconds),
                EasingFunction = new CubicEase()
            };
            Storyboard.SetTarget(heightAnimation, (FrameworkElement)this.Content);
            Storyboard.SetTargetProperty(heightAnimation, new PropertyPath(nameof(Height)));

            // The content fades to 0.1 rather than 0 and reaches it through a quintic ease over
            // the same duration as the resize.
            DoubleAnimation opacityAnimation = new DoubleAnimation {
                To = 0.1,
                Duration = TimeSpan.FromMilliseconds(milliseconds),
                EasingFunction = new QuinticEase()
            };
            Storyboard.SetTarget(opacityAnimation, (FrameworkElement)this.Content);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(nameof(Opacity)));

            return new Storyboard { Children = { widthAnimation, heightAnimation, opacityAnimation } };
        }
        #endregion

    }


    internal static class DragDropExtension {
        internal static void SetThumbnail(this IDataObject dataObject, IDisposableExension bitmapSource) {
            // Stores the object under the string format "DragDropFormat_Thumbnail". GetThumbnail
            // reads it back from the same key with a cast.
            dataObject.SetData("DragDropFormat_Thumbnail", bitmapSource);
        }

        internal static IDisposableExension GetThumbnail(this IDataObject dataObject) {
            return (IDisposableExension) dataObject.GetData("DragDropFormat_Thumbnail");
        }
    }
}
