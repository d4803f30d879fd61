using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace EasiCamera.UI
{
    /// <summary>
    /// Moves, zooms and turns the element it is attached to with the fingers, through its render
    /// transform; the gestures allowed are SupportedGestures.
    /// </summary>
    public class TranslateZoomRotateExtensionBehavior : Behavior<FrameworkElement>
    {
        public ManipulationModes SupportedGestures { get; set; } = ManipulationModes.All;

        /// <summary>
        /// Zoom since the transform was last set from outside (see AdjustScaleRatioManual).
        /// </summary>
        public double CurrentScaleRatio { get; private set; } = 1;

        protected override void OnAttached()
        {
            AssociatedObject.IsManipulationEnabled = true;
            AssociatedObject.ManipulationStarting += AssociatedObject_ManipulationStarting;
            AssociatedObject.ManipulationDelta += AssociatedObject_ManipulationDelta;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.ManipulationStarting -= AssociatedObject_ManipulationStarting;
            AssociatedObject.ManipulationDelta -= AssociatedObject_ManipulationDelta;
        }

        /// <summary>
        /// Zooms by the factors about the element's centre.
        /// </summary>
        public void ApplyScaleTransformAtCenterPoint(double scaleX, double scaleY)
        {
            var matrix = AssociatedObject.RenderTransform.Value;
            var center = matrix.Transform(new Point(AssociatedObject.ActualWidth / 2, AssociatedObject.ActualHeight / 2));
            matrix.ScaleAt(scaleX, scaleY, center.X, center.Y);
            AssociatedObject.RenderTransform = new MatrixTransform(matrix);
            CurrentScaleRatio *= scaleX;
        }

        /// <summary>
        /// Takes a render transform set from outside as the new unzoomed state.
        /// </summary>
        public void AdjustScaleRatioManual()
        {
            CurrentScaleRatio = 1;
        }

        private void AssociatedObject_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            e.Mode = SupportedGestures;
            e.ManipulationContainer = VisualTreeHelper.GetParent(AssociatedObject) as IInputElement;
        }

        private void AssociatedObject_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            var delta = e.DeltaManipulation;
            var origin = e.ManipulationOrigin;
            var matrix = AssociatedObject.RenderTransform.Value;
            matrix.RotateAt(delta.Rotation, origin.X, origin.Y);
            matrix.ScaleAt(delta.Scale.X, delta.Scale.Y, origin.X, origin.Y);
            matrix.Translate(delta.Translation.X, delta.Translation.Y);
            AssociatedObject.RenderTransform = new MatrixTransform(matrix);
            CurrentScaleRatio *= delta.Scale.X;
            e.Handled = true;
        }
    }
}
