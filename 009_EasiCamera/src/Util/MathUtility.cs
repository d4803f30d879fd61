using System.Windows;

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
    }
}
