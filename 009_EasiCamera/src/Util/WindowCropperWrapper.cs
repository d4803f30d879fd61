using System;
using System.Runtime.InteropServices;

namespace EasiCamera.Util
{
    /// <summary>
    /// Binding of the native paper cropper (WindowCropper.dll, not shipped here): crops an image to
    /// given corners and enhances paper or photo images with a TFLite model.
    /// </summary>
    public static class WindowCropperWrapper
    {
        private const string DllName = "WindowCropper.dll";

        /// <summary>
        /// Loads the model with the given number of threads.
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Unicode)]
        public static extern bool Init(string modelPath, int threadNum, bool useGpu);

        [DllImport(DllName)]
        public static extern void Release();

        [DllImport(DllName, CharSet = CharSet.Unicode)]
        public static extern bool EnhancePaper(string inputImagePath, string outputImagePath);

        [DllImport(DllName, CharSet = CharSet.Unicode)]
        public static extern bool EnhancePhoto(string inputImagePath, string outputImagePath);

        /// <summary>
        /// Crops the input to the <paramref name="count"/> corner points (DaPoint) at
        /// <paramref name="points"/> and writes the result.
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Unicode)]
        public static extern bool Adjust(string inputImagePath, IntPtr points, int count, string outputImagePath);
    }
}
