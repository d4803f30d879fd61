/*
 * Captures and saves images; RaiseImageCapturing and RaiseImageCaptured fire ImageCapturing and
 * ImageCaptured, the latter with the picture path.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;

namespace EasiCamera
{
    public interface IImageService
    {
        GlobalImageViewModel ImagesViewModel { get; set; }

        /// <summary>
        /// CaptureImage completes with a string, the same type that ImageCaptured carries as
        /// picturePath.
        /// </summary>
        Task<string> CaptureImage();

        void RaiseImageCapturing();

        void RaiseImageCaptured(string picturePath);

        event EventHandler ImageCapturing;

        event EventHandler<string> ImageCaptured;

        void SaveImages(IEnumerable<ImageSource> imageCollection);

        void SaveImage(ImageSource imageSource);

        string CopyImage(string filePath);
    }
}
