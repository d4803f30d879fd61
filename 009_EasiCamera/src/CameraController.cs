/*
 * Base class for per-camera controllers that move a camera between photo, text and dynamic usage
 * modes through the shared EC.CameraApi settings. ControllerEnable binds the ICameraController
 * that the mode methods later use, so it must run before any mode switch, and ControllerDisable
 * clears that binding again. SwitchToSpecificUsageMode sends each request to one protected virtual
 * method per mode, and subclasses extend these by calling the base first. Dynamic mode stores the
 * current resolution and fluency flag in two cache fields before forcing its own values, and photo
 * and text modes put those cached values back and then clear the cache.
 */
using System;
using System.Linq;
using DirectShowLib;
using WPFMediaKit.DirectShow.Controls;
using WPFMediaKit.DirectShow.MediaPlayers;

namespace EasiCamera
{
    public abstract class CameraController
    {
        /// <summary>
        /// 切换到色块模式之前的分辨率缓存，退出色块模式时会恢复色块模式之前的分辨率，如果色块模式没有切分辨率，则保持当前分辨率
        /// </summary>
        private CamResolution? _cacheResolution;

        /// <summary>
        /// 切换到色块模式之前的流畅优先，退出色块模式时会恢复色块模式之前的流畅优先功能
        /// </summary>
        private bool? _cacheFluencyMode;

        /// <summary>
        /// 绑定当前摄像头控制器的具体摄像头
        /// </summary>
        protected ICameraController MCameraController;

        /// <summary>
        /// 当握手包通讯的硬件属于当前
        /// </summary>
        public IHidComponent HidComponent { get; set; }

        /// <summary>
        /// 启动当前摄像头控制器。
        /// </summary>
        /// <param name="cameraController"></param>
        public virtual void ControllerEnable(ICameraController cameraController)
        {
            // Throws before anything is stored, so a failed call leaves the previous binding in
            // place.
            MCameraController = cameraController ?? throw new ArgumentNullException(nameof(cameraController));

            // 关闭消噪属性，否则教学模式和动态模式下会使用快速消噪，导致算法画面闪烁，体验不好
            cameraController.Camera.EnableDenoise = false;
        }

        /// <summary>
        /// 关闭当前摄像头控制器。
        /// </summary>
        public virtual void ControllerDisable()
        {
            // After this the photo and dynamic switches would dereference a null field, so no mode
            // switch may follow until the controller is enabled again.
            MCameraController = null;
        }

        #region 控制器行为

        /// <summary>
        /// Values other than these three match no check and change nothing.
        /// </summary>
        public void SwitchToSpecificUsageMode(UsageMode mode)
        {
            if (mode == UsageMode.DynamicMode)
            {
                SwitchToDynamicMode();
            }
            if (mode == UsageMode.TextMode)
            {
                SwitchToTextMode();
            }
            if (mode == UsageMode.PhotoMode)
            {
                SwitchToPhotoMode();
            }
        }

        /// <summary>
        /// 切换到实物展台模式
        /// </summary>
        protected virtual void SwitchToPhotoMode()
        {
            // A non-null cache means dynamic mode ran earlier. Its stored resolution and fluency
            // flag are put back, and both cache fields are cleared so a later switch does not
            // restore them a second time.
            if (_cacheResolution != null)
            {
                //切换摄像头时会led灯设置会生效, 这时数据是正确的
                EC.CameraApi.CaptureParameter.NeedUpdateCemraAfterPropertyChanged = false;
                EC.CameraApi.CaptureParameter.FluencyFirst = _cacheFluencyMode ?? EC.CameraApi.CaptureParameter.FluencyFirst;
                EC.CameraApi.SwitchResolution(_cacheResolution.Value);
                _cacheResolution = null;
                _cacheFluencyMode = null;
            }
            else
            {
                EC.CameraApi.CaptureParameter.FluencyFirst = _cacheFluencyMode ?? EC.CameraApi.CaptureParameter.FluencyFirst;
            }

            // Puts brightness, contrast, sharpness and saturation back under automatic control, so
            // fixed values that a text-mode override set do not carry over.
            MCameraController.Camera.SetAutoVideoProcAmpParameter(VideoProcAmpProperty.Brightness);
            MCameraController.Camera.SetAutoVideoProcAmpParameter(VideoProcAmpProperty.Contrast);
            MCameraController.Camera.SetAutoVideoProcAmpParameter(VideoProcAmpProperty.Sharpness);
            MCameraController.Camera.SetAutoVideoProcAmpParameter(VideoProcAmpProperty.Saturation);

            EC.CameraApi.PictureFrameParatmeters.AutoBrightness = true;
            // Turned back on only at the end, after the resolution switch and the parameter
            // changes above.
            EC.CameraApi.CaptureParameter.NeedUpdateCemraAfterPropertyChanged = true;
        }

        /// <summary>
        /// 切换到教学模式
        /// </summary>
        protected virtual void SwitchToTextMode()
        {
            // Same restore as photo mode, but the video processing parameters are left alone, so
            // text-mode overrides can set fixed values after this returns.
            if (_cacheResolution != null)
            {
                //切换摄像头时会led灯设置会生效, 这时数据是正确的
                EC.CameraApi.CaptureParameter.NeedUpdateCemraAfterPropertyChanged = false;
                EC.CameraApi.CaptureParameter.FluencyFirst = _cacheFluencyMode ?? EC.CameraApi.CaptureParameter.FluencyFirst;
                EC.CameraApi.SwitchResolution(_cacheResolution.Value);
                _cacheResolution = null;
                _cacheFluencyMode = null;
            }
            else
            {
                EC.CameraApi.CaptureParameter.FluencyFirst = _cacheFluencyMode ?? EC.CameraApi.CaptureParameter.FluencyFirst;
            }
            EC.CameraApi.CaptureParameter.NeedUpdateCemraAfterPropertyChanged = true;
        }

        /// <summary>
        /// 切换到动态模式
        /// </summary>
        protected virtual void SwitchToDynamicMode()
        {
            var cameraInfo = EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera;
            // Prefers 1280x720 when the camera lists it, otherwise takes the last resolution in
            // its list; for a list of 640x480 and 1920x1080 that is 1920x1080.
            var dynamicResolution = cameraInfo.Resolutions.Any(r => r.Width == 1280 && r.Height == 720)
                ? EC.CameraApi.DeviceViewModel.Resolutions.First(r => r.Width == 1280 && r.Height == 720)
                : cameraInfo.Resolutions.Last();
            //动态
            //色块模式下切换分辨率会丢失led灯设置，因此提前打开led灯
            EC.CameraApi.CaptureParameter.NeedUpdateCemraAfterPropertyChanged = 
                EC.CameraApi.DeviceViewModel.MainPreViewElement.Resolution.Equals(dynamicResolution);
            // The update flag set just above is true only when the preview already runs at the
            // dynamic resolution. The current resolution and fluency flag are cached before
            // FluencyFirst is forced on, so photo or text mode can restore them later.
            _cacheResolution = EC.CameraApi.DeviceViewModel.MainPreViewElement.Resolution;
            _cacheFluencyMode = EC.CameraApi.CaptureParameter.FluencyFirst;
            EC.CameraApi.CaptureParameter.FluencyFirst = true;
           
            MCameraController.Camera.SetAutoVideoProcAmpParameter(VideoProcAmpProperty.Brightness);
            MCameraController.Camera.SetAutoVideoProcAmpParameter(VideoProcAmpProperty.Contrast);
            MCameraController.Camera.SetAutoVideoProcAmpParameter(VideoProcAmpProperty.Sharpness);

            EC.CameraApi.PictureFrameParatmeters.AutoBrightness = true;
            // The resolution switch comes after the parameter changes, and the update flag goes
            // back to true only once the switch is done.
            EC.CameraApi.SwitchResolution(dynamicResolution);
            EC.CameraApi.CaptureParameter.NeedUpdateCemraAfterPropertyChanged = true;
        }

        #endregion
    }
}
