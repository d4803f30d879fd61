/*
 * Controller for the SC03 camera, built on the denoise-capable base. The constructor rejects a
 * camera detected as a different Velsatec type, but a camera not detected as Velsatec passes. Text
 * mode replaces automatic brightness with fixed brightness and contrast. Dynamic mode turns the
 * light on through the HID component before the base switches resolution.
 */
using System;
using DirectShowLib;

namespace EasiCamera
{
    /// <summary>
    /// SC03摄像头的摄像头控制器。
    /// </summary>
    public class Sc03CameraController : GeneralVelsatecCameraController
    {
        public Sc03CameraController(CameraInfo cameraInfo)
        {
            if (cameraInfo == null)
            {
                throw new ArgumentNullException(nameof(cameraInfo));
            }
            if (cameraInfo.IsVelsatecCamera(out var type) && type != VelsatecCameraType.SC03)
            {
                throw new InvalidOperationException("cameraInfo不是SC03的相关信息");
            }
        }
        #region 控制器行为

        /// <summary>
        /// 切换到教学模式
        /// </summary>
        protected override void SwitchToTextMode()
        {
            base.SwitchToTextMode();

            //文本模式下关闭自动补光，写死文本参数
            EC.CameraApi.PictureFrameParatmeters.AutoBrightness = false;
            MCameraController.Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.Brightness, 20);
            MCameraController.Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.Contrast, 76);
        }

        /// <summary>
        /// 切换到动态模式
        /// </summary>
        protected override void SwitchToDynamicMode()
        {
            // 动态模式调暗环境光400K,会自动关灯
            if (!EC.CameraApi.IsLedOn)
            {
                HidComponent?.TurnOnLight(0);
            }
            base.SwitchToDynamicMode();
        }
        #endregion
    }
}
