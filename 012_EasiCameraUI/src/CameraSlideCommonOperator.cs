using Sytazo.Paint.Framework;

namespace EasiCamera.UI
{
    /// <summary>
    /// The board's one camera slide, which is fitted as a camera picture and not as a photo.
    /// </summary>
    public static class CameraSlideCommonOperator
    {
        public static TransformSlide SingletonCameraSlide => EC.BoardApi.Board.GetCameraSlide();
    }
}
