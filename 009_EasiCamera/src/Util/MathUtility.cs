using System;
using System.Windows;
using System.Windows.Media;

namespace EasiCamera.Util
{
    public static class MathUtility
    {
        /// <summary>
        /// Distance in pixels between two points.
        /// </summary>
        public static double PixelDistance(this Point point, Point other)
        {
            return (point - other).Length;
        }

        /// <summary>
        /// The vector turned clockwise by the angle in degrees (y grows downwards).
        /// </summary>
        public static Vector GetRotateVector(Vector vector, double angle)
        {
            var matrix = Matrix.Identity;
            matrix.Rotate(angle);
            return matrix.Transform(vector);
        }

        /// <summary>
        /// A transform that keeps the rotation of <paramref name="matrix"/> and shows an element of
        /// <paramref name="elementSize"/> whole and centred in <paramref name="containerSize"/>.
        /// </summary>
        public static Matrix CalculateSelfFitMatrix(Matrix matrix, Size elementSize, Size containerSize)
        {
            var result = Matrix.Identity;
            result.RotateAt(Math.Atan2(matrix.M12, matrix.M11) * 180 / Math.PI, elementSize.Width / 2, elementSize.Height / 2);
            var bounds = new Rect(elementSize);
            bounds.Transform(result);
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return result;
            }

            var scale = Math.Min(containerSize.Width / bounds.Width, containerSize.Height / bounds.Height);
            result.Translate(-bounds.X - bounds.Width / 2, -bounds.Y - bounds.Height / 2);
            result.Scale(scale, scale);
            result.Translate(containerSize.Width / 2, containerSize.Height / 2);
            return result;
        }
    }
}
