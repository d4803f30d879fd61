/*
 * Camera-model controllers that add per-model setup to shared base controllers. Each model
 * constructor rejects null and throws when the info identifies a Velsatec camera of another type;
 * info not recognised as Velsatec passes. The overrides mostly change SwitchToTextMode. Some fix
 * brightness and contrast with auto brightness off, some leave text mode empty, and
 * OtherCameraController derives saturation and contrast from the device's own values.
 * InvalidCameraController is one shared instance whose enable, disable and mode switches do
 * nothing.
 */
using System;
using DirectShowLib;
using WPFMediaKit.DirectShow.MediaPlayers;

namespace EasiCamera
{
    public class Sc03CCameraController : GeneralVelsatecCameraController
    {
        /// <summary>
        /// Null is rejected. A camera that is not an Velsatec device passes unchecked, and only an
        /// Velsatec camera of another type is refused.
        /// </summary>
        public Sc03CCameraController(CameraInfo cameraInfo)
        {
            if (cameraInfo == null)
                throw new ArgumentNullException(nameof(cameraInfo));
            // The base constructor has already run when this check happens; only a Velsatec type
            // other than SC03C throws.
            if (cameraInfo.IsVelsatecCamera(out var velsatecType) && velsatecType != VelsatecCameraType.SC03C)
                throw new InvalidOperationException("cameraInfo不是SC03C的相关信息");
        }

        protected override void SwitchToTextMode()
        {
            // The order is the base switch, then auto brightness off, then brightness 20 and
            // contrast 76, so these two settings are the last written in text mode.
            base.SwitchToTextMode();
            EC.CameraApi.PictureFrameParatmeters.AutoBrightness = false;
            MCameraController.Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.Brightness, 20);
            MCameraController.Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.Contrast, 76);
        }

        protected override void SwitchToDynamicMode()
        {
            // The light is turned on, with argument 0, only when the LED is off. This happens
            // before the base dynamic switch and is skipped when HidComponent is null.
            if (!EC.CameraApi.IsLedOn)
            {
                HidComponent?.TurnOnLight(0);
            }
            base.SwitchToDynamicMode();
        }
    }

    public class Sc06CameraController : GeneralVelsatecCameraController
    {
        /// <summary>
        /// Same check as the other models: null throws, non-Velsatec cameras pass, and other Velsatec
        /// types throw.
        /// </summary>
        public Sc06CameraController(CameraInfo cameraInfo)
        {
            if (cameraInfo == null)
                throw new ArgumentNullException(nameof(cameraInfo));
            // As for SC03C, only a Velsatec type other than SC06 throws.
            if (cameraInfo.IsVelsatecCamera(out var velsatecType) && velsatecType != VelsatecCameraType.SC06)
                throw new InvalidOperationException("cameraInfo不是SC06的相关信息");
        }

        protected override void SwitchToTextMode()
        {
            // Same sequence and values as the SC03C controller: base switch, auto brightness off,
            // brightness 20, contrast 76.
            base.SwitchToTextMode();
            EC.CameraApi.PictureFrameParatmeters.AutoBrightness = false;
            MCameraController.Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.Brightness, 20);
            MCameraController.Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.Contrast, 76);
        }

        protected override void SwitchToDynamicMode()
        {
            // Same light handling as the SC03C controller before the base dynamic switch.
            if (!EC.CameraApi.IsLedOn)
            {
                HidComponent?.TurnOnLight(0);
            }
            base.SwitchToDynamicMode();
        }
    }

    /// <summary>
    /// Derives directly from CameraController, so dynamic mode keeps the base behaviour without the
    /// light step.
    /// </summary>
    public class Sc02CameraController : CameraController
    {
        public Sc02CameraController(CameraInfo cameraInfo)
        {
            if (cameraInfo == null)
                throw new ArgumentNullException(nameof(cameraInfo));
            if (cameraInfo.IsVelsatecCamera(out var velsatecType) && velsatecType != VelsatecCameraType.SC02)
                throw new InvalidOperationException("cameraInfo不是SC02的相关信息");
        }

        protected override void SwitchToTextMode()
        {
            // Uses brightness 129 and contrast 160 after the base switch, with auto brightness
            // off.
            base.SwitchToTextMode();
            EC.CameraApi.PictureFrameParatmeters.AutoBrightness = false;
            MCameraController.Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.Brightness, 129);
            MCameraController.Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.Contrast, 160);
        }
    }

    public class Sc01CameraController : CameraController
    {
        public Sc01CameraController(CameraInfo cameraInfo)
        {
            if (cameraInfo == null)
                throw new ArgumentNullException(nameof(cameraInfo));
            if (cameraInfo.IsVelsatecCamera(out var velsatecType) && velsatecType != VelsatecCameraType.SC01)
                throw new InvalidOperationException("cameraInfo不是SC01的相关信息");
        }

        protected override void SwitchToTextMode()
        {
            // Same sequence as SC02, with brightness 128 and contrast 130.
            base.SwitchToTextMode();
            EC.CameraApi.PictureFrameParatmeters.AutoBrightness = false;
            MCameraController.Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.Brightness, 128);
            MCameraController.Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.Contrast, 130);
        }
    }

    public class Sc07CameraController : Sc07ModeVelsatecCameraController
    {
        public Sc07CameraController(CameraInfo cameraInfo)
        {
            if (cameraInfo == null)
                throw new ArgumentNullException(nameof(cameraInfo));
            if (cameraInfo.IsVelsatecCamera(out var velsatecType) && velsatecType != VelsatecCameraType.SC07)
                throw new InvalidOperationException("cameraInfo不是SC07的相关信息");
        }

        /// <summary>
        /// Does not call the base, so switching to text mode changes no camera setting for this
        /// model.
        /// </summary>
        protected override void SwitchToTextMode()
        {
            // 去掉亮度对比度设置
        }
    }

    public class Sc08CameraController : Sc07ModeVelsatecCameraController
    {
        public Sc08CameraController(CameraInfo cameraInfo)
        {
            if (cameraInfo == null)
                throw new ArgumentNullException(nameof(cameraInfo));
            // The accepted type is SC08_USB.
            if (cameraInfo.IsVelsatecCamera(out var velsatecType) && velsatecType != VelsatecCameraType.SC08_USB)
                throw new InvalidOperationException("cameraInfo不是SC08的相关信息");
        }

        /// <summary>
        /// Empty like SC07, so the base text mode setup is skipped.
        /// </summary>
        protected override void SwitchToTextMode()
        {
            // 去掉亮度对比度设置
        }
    }

    public class Sc07ECameraController : TrapezoidModeVelsatecCameraController
    {
        /// <summary>
        /// The base receives the default value of its parameter type, not cameraInfo, which is only
        /// used for the check below.
        /// </summary>
        public Sc07ECameraController(CameraInfo cameraInfo) : base(default)
        {
            if (cameraInfo == null)
                throw new ArgumentNullException(nameof(cameraInfo));
            if (cameraInfo.IsVelsatecCamera(out var velsatecType) && velsatecType != VelsatecCameraType.SC07E)
                throw new InvalidOperationException("cameraInfo不是SC07E的相关信息");
        }

        /// <summary>
        /// Empty, so the base text mode setup is skipped.
        /// </summary>
        protected override void SwitchToTextMode()
        {
            // 去掉亮度对比度设置
        }
    }

    public class Sc13CameraController : TrapezoidModeVelsatecCameraController
    {
        public Sc13CameraController(CameraInfo cameraInfo) : base(default)
        {
            if (cameraInfo == null)
                throw new ArgumentNullException(nameof(cameraInfo));
            if (cameraInfo.IsVelsatecCamera(out var velsatecType) && velsatecType != VelsatecCameraType.SC13)
                throw new InvalidOperationException("cameraInfo不是SC13的相关信息");
        }

        /// <summary>
        /// Empty, so the base text mode setup is skipped.
        /// </summary>
        protected override void SwitchToTextMode()
        {
            // 去掉亮度对比度设置
        }
    }

    public class Sc07FCameraController : TrapezoidModeVelsatecCameraController
    {
        public Sc07FCameraController(CameraInfo cameraInfo) : base(default)
        {
            if (cameraInfo == null)
                throw new ArgumentNullException(nameof(cameraInfo));
            if (cameraInfo.IsVelsatecCamera(out var velsatecType) && velsatecType != VelsatecCameraType.SC07F)
                throw new InvalidOperationException("cameraInfo不是SC07F的相关信息");
        }

        /// <summary>
        /// Empty, so the base text mode setup is skipped.
        /// </summary>
        protected override void SwitchToTextMode()
        {
            // 去掉亮度对比度设置
        }
    }

    /// <summary>
    /// Adds only the type check; all mode switching is inherited from CameraController.
    /// </summary>
    public class F2CameraController : CameraController
    {
        public F2CameraController(CameraInfo cameraInfo)
        {
            if (cameraInfo == null)
                throw new ArgumentNullException(nameof(cameraInfo));
            if (cameraInfo.IsVelsatecCamera(out var velsatecType) && velsatecType != VelsatecCameraType.F2Camera)
                throw new InvalidOperationException("cameraInfo不是F2Camera的相关信息");
        }
    }

    /// <summary>
    /// Adds only the type check; all mode switching is inherited from CameraController.
    /// </summary>
    public class F3CameraController : CameraController
    {
        public F3CameraController(CameraInfo cameraInfo)
        {
            if (cameraInfo == null)
                throw new ArgumentNullException(nameof(cameraInfo));
            if (cameraInfo.IsVelsatecCamera(out var velsatecType) && velsatecType != VelsatecCameraType.F3Camera)
                throw new InvalidOperationException("cameraInfo不是F3Camera的相关信息");
        }
    }

    public class F6CameraController : OtherCameraController
    {
        /// <summary>
        /// OtherCameraController ignores the info, so the null check here runs only after the base
        /// constructor.
        /// </summary>
        public F6CameraController(CameraInfo cameraInfo) : base(cameraInfo)
        {
            if (cameraInfo == null)
                throw new ArgumentNullException(nameof(cameraInfo));
            if (cameraInfo.IsVelsatecCamera(out var velsatecType) && velsatecType != VelsatecCameraType.F6Camera)
                throw new InvalidOperationException("cameraInfo不是F6Camera的相关信息");
        }
    }

    public class F6F98CameraController : OtherCameraController
    {
        public F6F98CameraController(CameraInfo cameraInfo) : base(cameraInfo)
        {
            if (cameraInfo == null)
                throw new ArgumentNullException(nameof(cameraInfo));
            if (cameraInfo.IsVelsatecCamera(out var velsatecType) && velsatecType != VelsatecCameraType.F6F98Camera)
                throw new InvalidOperationException("cameraInfo不是F6Camera的相关信息");
        }
        /// <summary>
        /// Runs the base disable first, then clears IgnoreFirstTenFrames on the main preview
        /// camera. This undoes what ControllerEnable sets.
        /// </summary>
        public override void ControllerDisable()
        {
            base.ControllerDisable();
            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.IgnoreFirstTenFrames = false;
        }

        public override void ControllerEnable(ICameraController cameraController)
        {
            base.ControllerEnable(cameraController);
            // Set after the base enable; this needs the preview element and its camera to exist by
            // then.
            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.IgnoreFirstTenFrames = true;
        }
    }

    /// <summary>
    /// Controller for cameras without a specific model. Its constructor accepts any info, including
    /// null, without checks.
    /// </summary>
    public class OtherCameraController : CameraController
    {
        public OtherCameraController(CameraInfo cameraInfo)
        {
        }

        protected override void SwitchToTextMode()
        {
            base.SwitchToTextMode();

            // Reads saturation asynchronously, then switches it to auto and writes half the read
            // value, e.g. 64 becomes 32.
            MCameraController.Camera.GetVideoProcAmpParameterAsync(VideoProcAmpProperty.Saturation, x =>
            {
                MCameraController.Camera.SetAutoVideoProcAmpParameter(VideoProcAmpProperty.Saturation);
                MCameraController.Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.Saturation, x / 2);
            });

            // Reads the contrast range asynchronously. When a range is returned, contrast is set
            // manually to a fifth of its width, so a range of 0 to 100 gives 20. A null range
            // leaves contrast unchanged.
            MCameraController.Camera.GetVideoProcAmpRangeParameterAsync(VideoProcAmpProperty.Contrast, x =>
            {
                if (x != null)
                {
                    MCameraController.Camera.SetAutoVideoProcAmpParameter(VideoProcAmpProperty.Contrast);
                    MCameraController.Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.Contrast, (x.MaxValue - x.MinValue) / 5, InputValueType.Manual);
                }
            });
        }
    }

    /// <summary>
    /// Null-object controller: none of its overrides call the base, so enabling, disabling or
    /// switching modes has no effect.
    /// </summary>
    public sealed class InvalidCameraController : CameraController
    {
        /// <summary>
        /// The private constructor means EmptyCameraController is the only instance.
        /// </summary>
        private InvalidCameraController()
        { }

        public static InvalidCameraController EmptyCameraController { get; } = new InvalidCameraController();

        public override void ControllerDisable()
        {
            //Do nothing
        }

        public override void ControllerEnable(ICameraController cameraController)
        {
            //Do nothing
        }

        protected override void SwitchToDynamicMode()
        {
            //Do nothing
        }

        protected override void SwitchToPhotoMode()
        {
            //Do nothing
        }

        protected override void SwitchToTextMode()
        {
            //Do nothing
        }
    }
}
