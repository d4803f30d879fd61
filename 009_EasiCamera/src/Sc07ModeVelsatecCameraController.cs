/*
 * Base for controllers whose camera applies the configured denoise setting and grabs samples.
 * Enabling runs the base binding, which turns denoise off, then applies the configured denoise
 * value, turns sample grabbing on and registers the HID component if there is one. Disabling
 * clears the binding, turns both off and releases the HID component.
 */
namespace EasiCamera
{
    /// <summary>
    /// 一类摄像头控制器的基类。
    /// 这一类摄像头的特征是：可以使用内核定制的快速消噪算法，
    /// 会指定输出流为抓拍流供应用层进行后处理。
    /// </summary>
    public abstract class Sc07ModeVelsatecCameraController : CameraController
    {
        /// <summary>
        /// 启动当前摄像头控制器。
        /// </summary>
        /// <param name="cameraController"></param>
        public override void ControllerEnable(ICameraController cameraController)
        {
            base.ControllerEnable(cameraController);

            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.EnableDenoise = EC.CameraApi.CaptureParameter.DenoiseEnable;
            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.EnableSampleGrabbing = true;
            HidComponent?.Regist();
        }

        /// <summary>
        /// 关闭当前摄像头控制器。
        /// </summary>
        public override void ControllerDisable()
        {
            base.ControllerDisable();

            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.EnableDenoise = false;
            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.EnableSampleGrabbing = false;
            HidComponent?.Release();
        }

        #region 控制器行为

        #endregion
    }
}
