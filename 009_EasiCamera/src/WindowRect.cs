/*
 * Window rectangle as four Int32 edges, in the field order of the Win32 RECT.
 */
using System;

namespace EasiCamera
{
    public struct WindowRect
    {
        public Int32 Left;
        public Int32 Top;
        public Int32 Right;
        public Int32 Bottom;
    }
}
