/*
 * Rotates, zooms and fits the picture of the selected item in a contrast-view list box, through
 * one shared instance. Attach must be called with a ListBox before any other member, because every
 * check reads its SelectedItem; Attach also resets the tracked scale to 1. Zoom and fit work on
 * the generated ListBoxItem of the selection, whose template supplies a rectangle named
 * RectViewItem and a TranslateZoomRotateExtensionBehavior named TZRBehavior, found by
 * RetrieveElements. Rotation goes through the item's TransformSlide and is followed by
 * SizeUniform, which refits the picture and, for sideways turns, zooms so the turned element fits
 * the slide.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Paint.Framework;
using EasiCamera.Helpers;
using EasiCamera.Util;

namespace EasiCamera.UI
{
    /// <summary>
    /// 对比试图中图片操作的控制器
    /// </summary>
    class ContrastViewPictureOperateController : IPictureOperateController
    {
        #region Fields

        /// <summary>
        /// 控制器单例
        /// </summary>
        public static readonly IPictureOperateController Instance = new ContrastViewPictureOperateController();

        /// <summary>
        /// The list box set by Attach and cleared by Detach; the cast in Attach throws
        /// InvalidCastException for any element that is not a ListBox.
        /// </summary>
        private ListBox _associateContraol;
        /// <summary>
        /// Scale read back from the behavior after each zoom and set to 1 by Attach and by fitting;
        /// CanZoomIn and CanZoomOut compare it against 16 and 0.1.
        /// </summary>
        private double _scaleRatio = 1.0;
        #endregion


        /// <summary>
        /// Private, so Instance is the only object and all callers share its attached list box and
        /// scale.
        /// </summary>
        private ContrastViewPictureOperateController()
        {

        }

        /// <summary>
        /// 绑定控制器联合工作的元素
        /// <seealso cref="IPictureOperateController.Attach"/>
        /// </summary>
        /// <param name="associateElement">控制器联合工作的元素</param>
        public void Attach(FrameworkElement associateElement)
        {
            if(associateElement == null)
            {
                throw new System.ArgumentNullException(nameof(associateElement));
            }
            // A newly attached list box starts from a tracked scale of 1, so zoom limits from an
            // earlier attachment do not carry over.
            _scaleRatio = 1.0;
            _associateContraol = (ListBox)associateElement;
        }

        /// <summary>
        /// 卸载控制器联合工作的元素
        /// <seealso cref="IPictureOperateController.Detach"/>
        /// </summary>
        public void Detach()
        {
            _associateContraol = null;
        }

        /// <summary>
        /// 顺时针旋转图片
        /// <seealso cref="IPictureOperateController.RotateClockwise"/>
        /// </summary>
        public void RotateClockwise()
        {

            if (IsAnyViewItemSelected())
            {
                // Rotate looks only at the sign of the angle; a positive value selects the slide's
                // clockwise step.
                Rotate(90);
            }

        }

        /// <summary>
        /// 逆时针旋转图片
        /// <seealso cref="IPictureOperateController.RotateCounterClockwise"/>
        /// </summary>
        public void RotateCounterClockwise()
        {

            if (IsAnyViewItemSelected())
            {
                Rotate(-90);
            }

        }

        /// <summary>
        /// 放大图片
        /// <seealso cref="IPictureOperateController.ZoomIn"/>
        /// </summary>
        public void ZoomIn()
        {
            if (CanZoomIn())
            {
                // The limit is checked before the step, so the scale can end up to one step past
                // 16.
                Zoom(ReservedValues.ZoomStep);
            }

        }

        /// <summary>
        /// 缩小图片
        /// <seealso cref="IPictureOperateController.ZoomOut"/>
        /// </summary>
        public void ZoomOut()
        {
            if (CanZoomOut())
            {
                // The reciprocal of the zoom-in step, so one ZoomIn followed by one ZoomOut
                // returns to the same scale.
                double scaleRatio = 1/ReservedValues.ZoomStep;
                Zoom(scaleRatio);
            }

        }

        /// <summary>
        /// 按比例缩放图片
        /// </summary>
        /// <param name="scaleRatio">缩放比</param>
        private void Zoom(double scaleRatio)
        {
            RetrieveElements(out ListBoxItem listBoxItem, out FrameworkElement viewItemContainer, out TranslateZoomRotateExtensionBehavior behavior);

            // The behavior scales about the center and keeps the cumulative ratio; reading it back
            // keeps _scaleRatio in step with the real transform.
            behavior.ApplyScaleTransformAtCenterPoint(scaleRatio, scaleRatio);
            _scaleRatio = behavior.CurrentScaleRatio;
        }

        /// <summary>
        /// 按角度旋转图片
        /// </summary>
        /// <param name="angle">角度</param>
        private void Rotate(double angle)
        {
            // Selections that are not ContrastViewItem are ignored; an item without a
            // TransformSlide is not turned but is still refitted.
            ContrastViewItem viewItem = _associateContraol.SelectedItem as ContrastViewItem;
            if (viewItem != null)
            {

                TransformSlide slide = viewItem.SlideContent as TransformSlide;
                if (angle < 0)
                {
                    slide?.RotateCounterClockwise();
                }
                else
                {
                    slide?.RotateClockwise();
                }
                // Refitting after each turn brings the rotated picture back inside the list box
                // item.
                SizeUniform();
            }
        }

        /// <summary>
        /// 将图片按容器大小自适应显示
        /// </summary>
        public void SizeUniform()
        {
            if (IsAnyViewItemSelected())
            {
                RetrieveElements(out ListBoxItem listBoxItem, out FrameworkElement viewItemContainer, out TranslateZoomRotateExtensionBehavior behavior);
                //将图片自适应试图
                viewItemContainer.RenderTransform = new MatrixTransform( MathUtility.CalculateSelfFitMatrix(viewItemContainer.RenderTransform.Value,viewItemContainer.RenderSize,listBoxItem.RenderSize));
                behavior.AdjustScaleRatioManual();
                // The fitted state counts as scale 1 for the zoom limits; the sideways case below
                // can change it again through Zoom.
                _scaleRatio = 1;

                //自适应 增加图片自适应控制
                var transformSlide = (_associateContraol.SelectedItem as ContrastViewItem)?.SlideContent as TransformSlide;
                // Ink strokes are skipped, so the first non-ink element on the slide decides the
                // extra zoom.
                var element = transformSlide?.Elements.FirstOrDefault(x => !(x is Sytazo.Paint.Inks.Ink));
                // The shared camera slide keeps the plain fit.
                if (element != null && !transformSlide.Equals(CameraSlideCommonOperator.SingletonCameraSlide))
                {
                    // True only for sideways turns: 90 and -90 give |90| - 90 = 0, 270 gives 270 %
                    // 180 = 90 and also 0, while 0 and 180 give 90 and fail.
                    if (Sytazo.Mathematics.Nearly.Equals(System.Math.Abs(System.Math.Abs(transformSlide.RotateAngle % 180) - 90), 0))
                    {
                        double elementHeight = element.RenderSize.Height;
                        double elementWidth = element.RenderSize.Width;
                        // Width and height are crossed because the element lies on its side.
                        // Example: slide 1600x900 and element 1600x900 give hRatio 1600/900 ≈ 1.78
                        // and vRatio 900/1600 = 0.5625, so Zoom(0.5625) applies the smaller ratio
                        // and the turned element fits both ways.
                        double hRatio = transformSlide.RenderSize.Width / elementHeight;
                        double vRatio = transformSlide.RenderSize.Height / elementWidth;
                        Zoom(System.Math.Min(hRatio, vRatio));
                    }
                }
            }
        }

        /// <summary>
        /// 是否可以继续放大图片
        /// <seealso cref="IPictureOperateController.CanZoomIn"/>
        /// </summary>
        public bool CanZoomIn()
        {
            return IsAnyViewItemSelected() && _scaleRatio < 16;
        }

        /// <summary>
        /// 是否可以继续缩小图片
        /// <seealso cref="IPictureOperateController.CanZoomOut"/>
        /// </summary>
        public bool CanZoomOut()
        {
            return IsAnyViewItemSelected() && _scaleRatio > 0.1;
        }

        /// <summary>
        /// 是否可以旋转图片
        /// <seealso cref="IPictureOperateController.CanRotate"/>
        /// </summary>
        public bool CanRotate()
        {
            return IsAnyViewItemSelected();
        }

        /// <summary>
        /// 当前是否已选中试图项
        /// </summary>
        /// <returns>如果没有试图项被选中，返回false</returns>
        private bool IsAnyViewItemSelected()
        {
            // Relies on Attach having set the list box; every public check and operation goes
            // through here.
            return _associateContraol.SelectedItem != null;
        }

        /// <summary>
        /// 提取当前被选中的图片所在的容器
        /// </summary>
        /// <param name="listBoxItem">listBoxItem</param>
        /// <param name="viewItemContainer">图片容器</param>
        /// <param name="behavior">行为</param>
        private void RetrieveElements(out ListBoxItem listBoxItem,out FrameworkElement viewItemContainer,out TranslateZoomRotateExtensionBehavior behavior)
        {
            object viewItem = _associateContraol.SelectedItem;
            // The container is the ListBoxItem generated for the selected data item; the named
            // parts live in its control template, so the lookups search that template with the
            // item as its templated parent.
            listBoxItem =_associateContraol.ItemContainerGenerator.ContainerFromItem(viewItem) as ListBoxItem;
            string rectViewItemName = "RectViewItem";
            viewItemContainer = listBoxItem.Template.FindName(rectViewItemName, listBoxItem) as Rectangle;
            string tzrBehaviorName = "TZRBehavior";
            behavior = listBoxItem.Template.FindName(tzrBehaviorName, listBoxItem) as TranslateZoomRotateExtensionBehavior;
        }
    }
}
