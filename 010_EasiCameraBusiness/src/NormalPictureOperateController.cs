/*
 * Default picture controller that rotates and zooms the current board slide when it is a
 * TransformSlide. Attach and Detach do nothing, so switching to or from it needs no setup. Zooming
 * scales by ReservedValues.ZoomStep or its reciprocal, only while the current scale ratio is below
 * 16 for zoom in or above 0.1 for zoom out, and then repairs the content offset using the slide's
 * rotation.
 */
using EasiCamera.Control;
using EasiCamera.Helpers;
using System.Linq;
using System.Windows;

namespace EasiCamera.Business
{
    /// <summary>
    /// 普通图片放大、缩小服务
    /// </summary>
    class NormalPictureOperateController : IPictureOperateController
    {
        private NormalPictureOperateController() { }

        /// <summary>
        /// Single shared instance; the private constructor allows no other, and
        /// PictureOperateController registers this one under the normal tag.
        /// </summary>
        public static readonly IPictureOperateController Instance = new NormalPictureOperateController();

        #region 接口实现

        public void Attach(FrameworkElement associateElement) { return; }

        public void Detach() { return; }

        public void RotateClockwise()
        {
            (EC.BoardApi.CurrentSlide as TransformSlide).RotateClockwise();
        }

        public void RotateCounterClockwise()
        {
            (EC.BoardApi.CurrentSlide as TransformSlide).RotateCounterClockwise();
        }

        public void ZoomIn()
        {
            if (CanZoomIn())
            {
                Zoom(ReservedValues.ZoomStep);
            }
        }

        public void ZoomOut()
        {
            if (CanZoomOut())
            {
                // The reciprocal of the step undoes one zoom-in step, e.g. a step of 2 gives 0.5.
                Zoom(1.0 / ReservedValues.ZoomStep);
            }
        }

        public void SizeUniform()
        {
            // Ink strokes are skipped, so the first non-ink element, not an annotation, decides
            // the fit.
            var slide = EC.BoardApi.Board.CurrentSlide as TransformSlide;
            slide?.MakeSlideAdaptToBoard(
                slide.Elements.FirstOrDefault(x => !(x is Sytazo.Paint.Inks.Ink)));
        }

        public bool CanZoomIn()
        {
            var slide = EC.BoardApi.CurrentSlide as TransformSlide;
            if (slide == null) return false;
            // Compared with the ratio before the step is applied; a slide that is not a
            // TransformSlide cannot zoom.
            return slide.CurrentElementScaleRatio < 16;
        }

        public bool CanZoomOut()
        {
            var slide = EC.BoardApi.CurrentSlide as TransformSlide;
            if (slide == null) return false;
            return slide.CurrentElementScaleRatio > 0.1;
        }

        public bool CanRotate()
        {
            return true;
        }

        #endregion

        void Zoom(double step)
        {
            // A zero or negative factor is ignored, since it cannot serve as a scale.
            if (step <= 0) return;
            var slide = EC.BoardApi.Board.CurrentSlide as TransformSlide;
            if (slide != null)
            {
                // Zoom is applied first, then the first non-ink element's offset is repaired for
                // the current rotation angle.
                slide.Zoom(step);
                //放大后,适当地挪动回原来的位置
                RoamingMode.ContentOffsetRepair(
                    slide.Elements.FirstOrDefault(x => !(x is Sytazo.Paint.Inks.Ink)),
                    slide.RotateAngle);
            }
        }
    }
}
