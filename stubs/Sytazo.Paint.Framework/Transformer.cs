// Stand-in for the maker's ink-board engine (Sytazo.Paint.Framework): only the members EasiCamera calls; it draws nothing.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    public static class Transformer
    {
        /// <summary>
        /// Applies a manipulation (scale and rotation about center, then translation) to an
        /// element's bounds and rotation; the bounds stay upright and rotation carries the angle.
        /// </summary>
        public static void Transform(ref Rect bounds, ref double rotation, ManipulationDelta delta, Point center)
        {
            var matrix = Matrix.Identity;
            matrix.ScaleAt(delta.Scale.X, delta.Scale.Y, center.X, center.Y);
            matrix.RotateAt(delta.Rotation, center.X, center.Y);
            matrix.Translate(delta.Translation.X, delta.Translation.Y);
            var middle = matrix.Transform(new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2));
            var width = bounds.Width * Math.Abs(delta.Scale.X);
            var height = bounds.Height * Math.Abs(delta.Scale.Y);
            bounds = new Rect(middle.X - width / 2, middle.Y - height / 2, width, height);
            rotation += delta.Rotation;
        }
    }

    /// <summary>
    /// Zooms a board; this stand-in sets the scale at once, without animation.
    /// </summary>
    public class BoardZoomAnimator
    {
        private readonly Board _board;

        private BoardZoomAnimator(Board board)
        {
            _board = board;
        }

        public static BoardZoomAnimator GetZoomAnimator(Board board) => new BoardZoomAnimator(board);

        public double CurrentScale => _board.ContentScale;

        public void ScaleTo(double scale)
        {
            _board.ContentScale = scale;
        }
    }
}
