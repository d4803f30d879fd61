/*
 * Draws a white, 6-pixel-wide three-quarter ring centred in the control and rotated by Angle.
 * Angle is registered with AffectsRender, so each change runs OnRender again.
 */
using System.Windows;
using System.Windows.Media;

namespace EasiCamera.UI.Controls_
{
    /// <summary>
    /// Spinner: a three-quarter ring turned by Angle, which the tip adorners animate.
    /// </summary>
    public class CircleAnimationControl : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register(
            "Angle", typeof(double), typeof(CircleAnimationControl),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // E.g. a 40×40 control gives radius 16. The 4 keeps the pen, which reaches 3 beyond
            // the path, inside the control.
            var radius = System.Math.Min(ActualWidth, ActualHeight) / 2 - 4;
            var center = new Point(ActualWidth / 2, ActualHeight / 2);
            var ring = new StreamGeometry();
            using (var context = ring.Open())
            {
                // The arc runs clockwise from the top point to the left point, which is 270
                // degrees, so the large-arc flag must be true. The figure is open and unfilled.
                context.BeginFigure(new Point(center.X, center.Y - radius), false, false);
                context.ArcTo(new Point(center.X - radius, center.Y), new Size(radius, radius), 0, true,
                    SweepDirection.Clockwise, true, false);
            }

            // Rotating about the centre spins the ring in place, and Pop removes the rotation.
            drawingContext.PushTransform(new RotateTransform(Angle, center.X, center.Y));
            drawingContext.DrawGeometry(null, new Pen(Brushes.White, 6), ring);
            drawingContext.Pop();
        }
    }
}
