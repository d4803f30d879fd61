/*
 * Plain integer point as a value type, with mutable X and Y fields.
 */
using System.Runtime.CompilerServices;

namespace EasiCamera.Helpers
{
    public struct DaPoint
    {
        public int X;
        public int Y;
    }
}
