using System.Runtime.InteropServices;

namespace EasiCamera.Util
{
    /// <summary>
    /// Native calls of the desktop window manager.
    /// </summary>
    public static class Win32FuntionWrapper
    {
        /// <summary>
        /// Whether desktop composition is on.
        /// </summary>
        [DllImport("dwmapi.dll", PreserveSig = false)]
        public static extern bool DwmIsCompositionEnabled();
    }
}
