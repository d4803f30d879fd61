using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace EasiCamera.Helpers
{
    /// <summary>
    /// These are P/Invoke declarations for user32 window functions. The WindowShowStyle values are
    /// the SW_* constants, and ShowMaximized and Maximize are both 3.
    /// </summary>
    public static class Win32
    {
        /// <summary>
        /// Sets the state of the specified window.
        /// </summary>
        /// <param name="hWnd">
        /// [in] Handle to the window.
        /// </param>
        /// <param name="nCmdShow">
        /// [in] Specifies how the window is to be shown. This parameter is ignored the first time an application calls ShowWindow, if the program that launched the application provides a STARTUPINFO structure. Otherwise, the first time ShowWindow is called, the value should be the value obtained by the WinMain function in its nCmdShow parameter. In subsequent calls, this parameter can be one of the WindowShowStyle members.
        /// </param>
        public enum WindowShowStyle : uint
        {
            /// <summary> Hides the window and activates another window.</summary>
            Hide = 0,
            /// <summary>Activates and displays a window.</summary>
            ShowNormal = 1,
            /// <summary>Activates the window and displays it as a minimized window.</summary>
            ShowMinimized = 2,
            /// <summary>Activates the window and displays it as a maximized window.</summary>
            ShowMaximized = 3,
            /// <summary>Maximizes the specified window.</summary>
            Maximize = 3,
            /// <summary>Displays a window in its most recent size and position. This value is similar to WindowShowStyle.ShowNormal, except the window is not activated.</summary>
            ShowNormalNoActivate = 4,
            /// <summary>Activates the window and displays it in its current size and position.</summary>
            Show = 5,
            /// <summary>Minimizes the specified window and activates the next top-level window in the Z order.</summary>
            Minimize = 6,
            /// <summary>Displays the window as a minimized window. This value is similar to WindowShowStyle.ShowMinimized, except the window is not activated.</summary>
            ShowMinNoActivate = 7,
            /// <summary>Displays the window in its current size and position. This value is similar to WindowShowStyle.Show, except the window is not activated.</summary>
            ShowNoActivate = 8,
            /// <summary>Activates and displays the window. If the window is minimized or maximized, the system restores it to its original size and position. An application should specify this flag when restoring a minimized window.</summary>
            Restore = 9,
            /// <summary>Sets the show state based on the SW_* value specified in the STARTUPINFO structure passed to the CreateProcess function by the program that started the application.</summary>
            ShowDefault = 10,
            /// <summary>Windows 2000/XP: Minimizes a window, even if the thread that owns the window is not responding. This flag should only be used when minimizing windows from a different thread.</summary>
            ForceMinimized = 11
        }
        /// <summary>
        /// Brings the thread that created the specified window into the foreground and activates the window. Keyboard input is directed to the window, and various visual cues are changed for the user. The system assigns a slightly higher priority to the thread that created the foreground window than it does to other threads.
        /// </summary>
        /// <param name="hWnd">Handle to the window that should be activated and brought to the foreground.</param>
        /// <returns>If the window was brought to the foreground, the return value is true.<br />If the window was not brought to the foreground, the return value is false.</returns>
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// 设置特定窗体的显示状态
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="nCmdShow"></param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, WindowShowStyle nCmdShow);

        /// <summary>
        /// https://msdn.microsoft.com/library/windows/desktop/ms683210(v=vs.85).aspx
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="Msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        [DllImport("User32.dll")]
        public static extern int PostMessage(IntPtr hWnd, int Msg, int wParam, IntPtr lParam);

        /// <summary>
        /// Retrieves information about the specified window.
        /// The function also retrieves the 32-bit (DWORD) value at the specified offset into the extra window memory.
        /// </summary>
        /// <param name="hWnd">Handle to the window and, indirectly, the class to which the window belongs</param>
        /// <param name="nIndex">Specifies the zero-based offset to the value to be retrieved.
        /// Valid values are in the range zero through the number of bytes of extra window memory, minus four; for example, if you specified 12 or more bytes of extra memory, a value of 8 would be an index to the third 32-bit integer.</param>
        /// <returns>
        /// If the function succeeds, the return value is the requested value.<br />
        /// If the function fails, the return value is zero.
        /// </returns>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);
    }
}
