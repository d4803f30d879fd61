// Stand-in for the maker's Sytazo.Mathematics plane geometry (the WPF part).
using System.Windows;

namespace Sytazo.Mathematics
{
    public static class Geometry2D
    {
        public static Point Center(this Rect rect)
        {
            return new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
        }
    }
}
