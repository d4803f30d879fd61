/*
 * Base for controllers whose camera uses the configured denoise setting. Enabling first runs the
 * base binding, which turns denoise off, then applies the value from the capture parameters and
 * registers the HID component if one is set. Disabling clears the binding, forces denoise off and
 * releases the HID component.
 */
namespace EasiCamera
{
    /// <summary>
    /// 一类摄像头控制器的基类。
    /// 这一类摄像头的特征是：可以使用内核定制的快速消噪算法。
    /// </summary>
    public abstract class GeneralVelsatecCameraController : CameraController
    {
        /// <summary>
        /// 启动当前摄像头控制器。
        /// </summary>
        /// <param name="cameraController"></param>
        public override void ControllerEnable(ICameraController cameraController)
        {
            base.ControllerEnable(cameraController);

            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.EnableDenoise = EC.CameraApi.CaptureParameter.DenoiseEnable;
            HidComponent?.Regist();
        }

        /// <summary>
        /// 关闭当前摄像头控制器。
        /// </summary>
        public override void ControllerDisable()
        {
            base.ControllerDisable();

            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.EnableDenoise = false;
            HidComponent?.Release();
        }

        #region 控制器行为

        #endregion
    }
}
