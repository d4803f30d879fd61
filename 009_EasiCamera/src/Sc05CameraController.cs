/*
 * Controller for the SC05 camera, which drives its light through the backlight compensation
 * property rather than a HID component. The constructor accepts any camera that is not detected as
 * another Velsatec type. Each mode override runs the base switch first and then queues a light
 * change: photo and text keep the current LED state, and dynamic mode forces the light on.
 */
using System;
using Sytazo.Windows.Threading;
using DirectShowLib;

namespace EasiCamera
{
    /// <summary>
    /// SC05摄像头的摄像头控制器。
    /// </summary>
    public class Sc05CameraController : CameraController
    {
        public Sc05CameraController(CameraInfo cameraInfo)
        {
            if (cameraInfo == null)
            {
                throw new ArgumentNullException(nameof(cameraInfo));
            }
            if (cameraInfo.IsVelsatecCamera(out var type) && type != VelsatecCameraType.SC05)
            {
                throw new InvalidOperationException("cameraInfo不是SC05的相关信息");
            }
        }
        #region 控制器行为

        /// <summary>
        /// 切换到实物展台模式
        /// </summary>
        protected override void SwitchToPhotoMode()
        {
            base.SwitchToPhotoMode();
            //开启SC05灯光
            SwitchSc05LightStatue(EC.CameraApi.IsLedOn);
        }

        /// <summary>
        /// 切换到教学模式
        /// </summary>
        protected override void SwitchToTextMode()
        {
            base.SwitchToTextMode();

            //文本模式下关闭自动补光，写死文本参数
            EC.CameraApi.PictureFrameParatmeters.AutoBrightness = false;
            // Fixed values applied after the base switch, replacing automatic brightness for text
            // mode.
            MCameraController.Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.Brightness, -8);
            MCameraController.Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.Contrast, 62);
            //开启SC05灯光
            SwitchSc05LightStatue(EC.CameraApi.IsLedOn);
        }

        /// <summary>
        /// 切换到动态模式
        /// </summary>
        protected override void SwitchToDynamicMode()
        {
            base.SwitchToDynamicMode();
            SwitchSc05LightStatue(true);
        }

        /// <summary>
        /// The change is queued through DispatcherTask.Start with 300. IsLedOn is updated even when
        /// no preview camera exists, because the null checks skip only the property write.
        /// </summary>
        private void SwitchSc05LightStatue(bool isPoweron)
        {
            DispatcherTask.Start(300, () =>
            {
                EC.CameraApi.DeviceViewModel.MainPreViewElement?.CameraInstance?.Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.BacklightCompensation, isPoweron ? 1 : 0);
                EC.CameraApi.IsLedOn = isPoweron;
            });
        }

        #endregion
    }
}
