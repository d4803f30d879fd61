// Stand-in for the maker's Win32 declarations (Sytazo.Windows.Native.Win32): only the user32 calls EasiCamera makes.
using System;
using System.Runtime.InteropServices;

namespace Sytazo.Windows.Native
{
    public static class Win32
    {
        public const int GWL_EXSTYLE = -20;

        public const int WS_EX_TRANSPARENT = 0x20;

        public const int WS_EX_LAYERED = 0x80000;

        public enum WM
        {
            NCLBUTTONDOWN = 0xA1
        }

        public enum HT
        {
            CAPTION = 2
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct Point
        {
            public int X;

            public int Y;
        }

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out Point point);

        [DllImport("user32.dll")]
        public static extern IntPtr WindowFromPoint(Point point);

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int index, int newLong);
    }
}
