// Stand-in for the maker's Sytazo.Mathematics: comparison of doubles within a tolerance.
using System;

namespace Sytazo.Mathematics
{
    public static class Nearly
    {
        public static bool Equals(double a, double b, double epsilon)
        {
            return Math.Abs(a - b) <= epsilon;
        }
    }

    public static class DoubleExtensions
    {
        public static bool Equals(this double a, double b, double epsilon)
        {
            return Nearly.Equals(a, b, epsilon);
        }
    }
}
