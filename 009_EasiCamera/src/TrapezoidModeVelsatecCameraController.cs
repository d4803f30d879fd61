/*
 * Base for controllers whose camera can apply trapezoid correction from a calibration table, along
 * with sample grabbing and denoise. The output size comes from the resolution given to the
 * constructor. Enabling always sets the table path, but turns correction on with that size only
 * when the calibration preview file exists. Disabling releases the HID component and resets each
 * camera setting that enabling touched to off, zero or an empty path.
 */
namespace EasiCamera
{
    /// <summary>
    /// 一类摄像头控制器的基类。
    /// 这一类摄像头的特征是：可以使用内核定制的快速消噪算法，
    /// 会指定输出流为抓拍流供应用层进行后处理。
    /// </summary>
    public abstract class TrapezoidModeVelsatecCameraController : CameraController
    {
        public TrapezoidModeVelsatecCameraController(CamResolution resolution)
        {
            // The cast to int drops any fraction, so 1920.0 by 1080.0 gives 1920 and 1080.
            TrapezoidOutputWidth = (int)resolution.Width;
            TrapezoidOutputHeight = (int)resolution.Height;
        }

        #region 色块相关设置

        /// <summary>
        /// 图像矫正模式下的图片输出宽度，只在色块模式下生效，为0代表不校正
        /// </summary>
        public int TrapezoidOutputWidth { get; }

        /// <summary>
        /// 图像矫正模式下的图片输出高度，只在色块模式下生效，为0代表不校正
        /// </summary>
        public int TrapezoidOutputHeight { get; }
        #endregion

        /// <summary>
        /// 启动当前摄像头控制器。
        /// </summary>
        /// <param name="cameraController"></param>
        public override void ControllerEnable(ICameraController cameraController)
        {
            base.ControllerEnable(cameraController);

            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.EnableSampleGrabbing = true;
            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.EnableDenoise = EC.CameraApi.CaptureParameter.DenoiseEnable;
            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.TrapezoidTablePath = EC.TrapezoidCalibrateService.GetPreviewTablePath();

            // Without the preview file, correction flag and output size are not set here and keep
            // their current values.
            if (EC.TrapezoidCalibrateService.ExistCalibratePreviewFile())
            {
                EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.UseTrapezoidAdjust = true;
                EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.TrapezoidOutputWidth = TrapezoidOutputWidth;
                EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.TrapezoidOutputHeight = TrapezoidOutputHeight;
            }

            HidComponent?.Regist();
        }

        /// <summary>
        /// 关闭当前摄像头控制器。
        /// </summary>
        public override void ControllerDisable()
        {
            base.ControllerDisable();

            HidComponent?.Release();

            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.EnableSampleGrabbing = false;
            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.EnableDenoise = false;
            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.UseTrapezoidAdjust = false;
            // A zero size and an empty path match the values that mean no correction.
            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.TrapezoidOutputWidth = 0;
            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.TrapezoidOutputHeight = 0;
            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.TrapezoidTablePath = string.Empty;
        }

        #region 控制器行为

        #endregion
    }
}
