/*
 * Lets the user pan board content by dragging with the left mouse button and zoom it with the
 * wheel on a TransformSlide. OnSwitchOn and OnSwitchOff attach and detach the board handlers. A
 * button-down captures the mouse and hooks per-drag move and lost-capture handlers, and losing
 * capture ends the drag and unhooks them. Wheel zoom and button-up both finish by calling
 * RoamingMode.ContentOffsetRepair on the first non-ink element, so some of the content stays on
 * screen.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;
using EasiCamera.Helpers;

namespace EasiCamera
{
    public class MouseModeOperation : IModePrepareOperation
    {
        private Point _lastMousePoint;
        private bool _isAdjusting;
        private bool _isDragging;

        private UIElement _captureElement;

        public Slide CurrentSlide { get; set; }

        public void OnSwitchOff()
        {
            _captureElement?.ReleaseMouseCapture();
            
            EC.BoardApi.Board.MouseWheel -= Board_MouseWheel;
            EC.BoardApi.Board.MouseLeftButtonDown -= Board_MouseLeftButtonDown;
            EC.BoardApi.Board.MouseLeftButtonUp -= Board_MouseLeftButtonUp;
        }

        public void OnSwitchOn()
        {
            // Removing before adding keeps a repeated OnSwitchOn from subscribing each handler
            // twice.
            EC.BoardApi.Board.MouseWheel -= Board_MouseWheel;
            EC.BoardApi.Board.MouseLeftButtonDown -= Board_MouseLeftButtonDown;
            EC.BoardApi.Board.MouseLeftButtonUp -= Board_MouseLeftButtonUp;
            EC.BoardApi.Board.MouseWheel += Board_MouseWheel;
            EC.BoardApi.Board.MouseLeftButtonDown += Board_MouseLeftButtonDown;
            EC.BoardApi.Board.MouseLeftButtonUp += Board_MouseLeftButtonUp;
        }

        private void Board_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _captureElement?.ReleaseMouseCapture();
            // Uses the board's current slide rather than the CurrentSlide property; the first
            // non-ink element is treated as the content whose offset is kept in view.
            if (EC.BoardApi.CurrentSlide is TransformSlide slide)
            {
                var element = slide.Elements.FirstOrDefault(x => !(x is Ink));
                RoamingMode.ContentOffsetRepair(element, slide.RotateAngle);
            }
            e.Handled = true;
        }
        private void Board_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capture is taken on the element under the pointer, so that element keeps getting
            // mouse input until the capture is released.
            _captureElement = e.OriginalSource as UIElement;
            _captureElement?.CaptureMouse();

            // Move and lost-capture handlers live for one drag only; removing them first avoids
            // duplicates if a button-down arrives without a matching lost capture.
            EC.BoardApi.Board.MouseMove -= Board_MouseMove;
            EC.BoardApi.Board.LostMouseCapture -= Board_LostMouseCapture;
            EC.BoardApi.Board.MouseMove += Board_MouseMove;
            EC.BoardApi.Board.LostMouseCapture += Board_LostMouseCapture;
            _lastMousePoint = e.GetPosition(EC.BoardApi.Board);
            _isDragging = true;
            e.Handled = true;
        }
        /// <summary>
        /// Releasing capture on button-up raises this routed event, which ends the drag and unhooks
        /// both per-drag handlers.
        /// </summary>
        private void Board_LostMouseCapture(object sender, MouseEventArgs e)
        {
            _isDragging = false;
            EC.BoardApi.Board.MouseMove -= Board_MouseMove;
            EC.BoardApi.Board.LostMouseCapture -= Board_LostMouseCapture;
        }
        private void Board_MouseMove(object sender, MouseEventArgs e)
        {
            // _isAdjusting stops a nested move from running while the offset is being changed.
            if (_isDragging && !_isAdjusting)
            {
                _isAdjusting = true;
                var vector = e.GetPosition(EC.BoardApi.Board) - _lastMousePoint;
                var matrix = Matrix.Identity;
                matrix.Translate(EC.BoardApi.Board.ContentOffset.X, EC.BoardApi.Board.ContentOffset.Y);
                // Transforming a Vector ignores a matrix's translation, so the offset moves by the
                // raw mouse delta: going from (100,100) to (130,90) adds (30,-10).
                var point = matrix.Transform(vector);
                EC.BoardApi.Board.ContentOffset = new Vector(EC.BoardApi.Board.ContentOffset.X + point.X, EC.BoardApi.Board.ContentOffset.Y + point.Y);

                // Storing the new position means each move applies only the distance since the
                // previous move.
                _lastMousePoint = e.GetPosition(EC.BoardApi.Board);
                _isAdjusting = false;
            }
        }

        private void Board_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!(CurrentSlide is TransformSlide))
            {
                return;
            }
            double zoomRatio = 1;
            var tSlide = (TransformSlide)CurrentSlide;
            // One wheel notch is 120: a delta of 240 gives factor 2, and a delta of 60 divides to
            // 0 and falls back to 1.
            int factor = Math.Abs(e.Delta / 120) > 0 ? Math.Abs(e.Delta / 120) : 1;
            if (e.Delta > 0)
            {
                // Zooming in multiplies by 1 + ZoomFactor × factor and zooming out divides by the
                // same amount, so one notch in and one notch out cancel; a delta of 0 leaves the
                // ratio at 1.
                zoomRatio *= (1 + ReservedValues.ZoomFactor * factor);
            }
            else if (e.Delta < 0)
            {
                zoomRatio /= (1 + ReservedValues.ZoomFactor * factor);
            }
            tSlide.Zoom(zoomRatio);

            var element = tSlide.Elements.FirstOrDefault(x => !(x is Ink));
            RoamingMode.ContentOffsetRepair(element, tSlide.RotateAngle);
        }
    }
}
