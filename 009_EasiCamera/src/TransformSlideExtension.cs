using System.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;

namespace EasiCamera
{
    /// <summary>
    /// 提供与 <see cref="TransformSlide"/> 相关的便捷方法的静态类
    /// </summary>
    public static class TransformSlideExtension
    {
        /// <summary>
        /// 摄像头slide的下标
        /// </summary>
        private static readonly int _cameraSlideIndex;

        /// <summary>
        /// 将 surface 及其元素们和相机 surface 一起旋转一个角度
        /// </summary>
        public static void RoateElements(this TransformSlide slide, int angle)
        {
            if (slide == null)
            {
                return;
            }
            // After rotating, the offset of the first element that is not ink is corrected using
            // the slide's new total angle.
            slide.Rotate(angle, true);

            // 修复旋转后的 Scale 导致工具栏重叠的问题
            RoamingMode.ContentOffsetRepair(slide.Elements.FirstOrDefault(x => !(x is Ink)), slide.RotateAngle);
        }

        /// <summary>
        /// 顺时针旋转幻灯片及摄像头
        /// </summary>
        public static void RotateClockwise(this TransformSlide slide)
        {
            slide?.RoateElements(90);
        }

        /// <summary>
        /// 逆时针旋转幻灯片及摄像头
        /// </summary>
        public static void RotateCounterClockwise(this TransformSlide slide)
        {
            slide?.RoateElements(-90);
        }

        /// <summary>
        /// 返回摄像头渲染层的slide
        /// </summary>
        public static TransformSlide GetCameraSlide(this IBoard board)
        {
            return board.GetSlide(_cameraSlideIndex) as TransformSlide;
        }
    }
}
