/*
 * Recognizes camera models from a CameraInfo's DevicePath, and for SC01 and SC02 also from its
 * Name, and derives per-model feature flags from them. Each model helper passes a product id and a
 * vendor id to the private IsVelsatecCamera overload, which hands them to IsSpecificCamera to
 * search the path for a "vid_xxxx?pid_xxxx" pattern. The out-parameter IsVelsatecCamera runs those
 * helpers in a fixed order and reports the first hit as a VelsatecCameraType, which
 * IsSpecificVelsatecCamera, IsSc07ModeVelsatecCamera and IsCameraWithLight compare against. The
 * other flags call the helpers directly, so a model counts whenever its own ids match, whatever
 * the chain order.
 */
using Sytazo.Diagnostics.Annotations;
using System;
using System.Text.RegularExpressions;

namespace EasiCamera
{
    public static class CameraExtension
    {
        public static bool Sc03CameraAuthorization([NotNull] this CameraInfo cameraInfo)
        {
            // True only when EC.CameraApi.McuVersion is non-blank and the path carries pid 0x1555
            // under vid 0x15AA, the same ids IsSc03Device tests; it does not go through the
            // ordered chain.
            return !string.IsNullOrWhiteSpace(EC.CameraApi.McuVersion) &&
                   cameraInfo.IsVelsatecCamera(0x1555, 0x15AA);
        }

        /// <summary>
        /// Goes through the ordered chain in IsVelsatecCamera, so a path matching several models
        /// reports only the first one listed.
        /// </summary>
        public static bool IsSpecificVelsatecCamera([NotNull] this CameraInfo cameraInfo, VelsatecCameraType targetCameraType)
        {
            // A null cameraInfo or an unrecognised path yields false with type None, so passing
            // VelsatecCameraType.None as the target never returns true.
            return cameraInfo.IsVelsatecCamera(out var type) && type == targetCameraType;
        }

        public static bool IsSc07ModeVelsatecCamera([NotNull] this CameraInfo cameraInfo)
        {
            // Each call reruns the whole chain, so a path may be classified up to five times; the
            // result is true when the first match is SC07, SC08_USB, SC07E, SC13 or SC07F.
            return cameraInfo.IsSpecificVelsatecCamera(VelsatecCameraType.SC07)
                   || cameraInfo.IsSpecificVelsatecCamera(VelsatecCameraType.SC08_USB)
                   || cameraInfo.IsSpecificVelsatecCamera(VelsatecCameraType.SC07E)
                   || cameraInfo.IsSpecificVelsatecCamera(VelsatecCameraType.SC13)
                   || cameraInfo.IsSpecificVelsatecCamera(VelsatecCameraType.SC07F);
        }

        public static bool Is8862Sc08UsbCamera([NotNull] this CameraInfo cameraInfo)
        {
            // Checks only pid 0x0F64 under vid 0x1FF7, one of the two pids IsSc08UsbCamera
            // accepts; pid 0x0F4E does not count here.
            return cameraInfo.IsVelsatecCamera(0x0F64, 0x1FF7);
        }

        /// <summary>
        /// Reordering the checks below changes which type is reported for a path that more than one
        /// helper matches. Example: a camera named "sc02x" whose path also holds pid 0x2289 and vid
        /// 0x1BCF reports SC05, because IsSc05Camera runs before IsSc02Camera.
        /// </summary>
        public static bool IsVelsatecCamera([NotNull] this CameraInfo cameraInfo, out VelsatecCameraType velsatecCameraType)
        {
            velsatecCameraType = VelsatecCameraType.None;
            if (cameraInfo != null)
            {
                if (cameraInfo.IsSc05Camera())
                {
                    velsatecCameraType = VelsatecCameraType.SC05;
                    return true;
                }
                if (cameraInfo.IsSc03Device())
                {
                    velsatecCameraType = VelsatecCameraType.SC03;
                    return true;
                }

                if (cameraInfo.IsSc03CDevice())
                {
                    velsatecCameraType = VelsatecCameraType.SC03C;
                    return true;
                }

                if (cameraInfo.IsSc06Device())
                {
                    velsatecCameraType = VelsatecCameraType.SC06;
                    return true;
                }

                if (cameraInfo.IsSc07ECamera())
                {
                    velsatecCameraType = VelsatecCameraType.SC07E;
                    return true;
                }

                if (cameraInfo.IsSc13Camera())
                {
                    velsatecCameraType = VelsatecCameraType.SC13;
                    return true;
                }

                if (cameraInfo.IsSc07Camera())
                {
                    velsatecCameraType = VelsatecCameraType.SC07;
                    return true;
                }

                if (cameraInfo.IsSc07FCamera())
                {
                    velsatecCameraType = VelsatecCameraType.SC07F;
                    return true;
                }

                // From here on SC02 and SC01 can also match by Name, so a device whose path
                // matches any earlier model's ids is reported as that model even if its name
                // starts with "sc02".
                if (cameraInfo.IsSc02Camera())
                {
                    velsatecCameraType = VelsatecCameraType.SC02;
                    return true;
                }

                if (cameraInfo.IsSc01Camera())
                {
                    velsatecCameraType = VelsatecCameraType.SC01;
                    return true;
                }
                if (cameraInfo.IsF2Camera())
                {
                    velsatecCameraType = VelsatecCameraType.F2Camera;
                    return true;
                }
                if (cameraInfo.IsF3Camera())
                {
                    velsatecCameraType = VelsatecCameraType.F3Camera;
                    return true;
                }
                if (cameraInfo.IsSc15Device())
                {
                    velsatecCameraType = VelsatecCameraType.SC15;
                    return true;
                }
                if (cameraInfo.IsSc20Device())
                {
                    velsatecCameraType = VelsatecCameraType.SC20;
                    return true;
                }
                if (cameraInfo.IsSc08UsbCamera())
                {
                    velsatecCameraType = VelsatecCameraType.SC08_USB;
                    return true;
                }
                if (cameraInfo.IsF6Camera())
                {
                    velsatecCameraType = VelsatecCameraType.F6Camera;
                    return true;
                }
                if (cameraInfo.IsF6F98Camera())
                {
                    velsatecCameraType = VelsatecCameraType.F6F98Camera;
                    return true;
                }
            }
            return false;
        }

        private static bool IsF2Camera([NotNull] this CameraInfo cameraInfo)
        {
            return cameraInfo.IsVelsatecCamera(0x5876, 0x0BDA);
        }
        
        private static bool IsF3Camera([NotNull] this CameraInfo cameraInfo)
        {
            return cameraInfo.IsVelsatecCamera(0x2650, 0x1BCF);
        }

        private static bool IsF6Camera([NotNull] this CameraInfo cameraInfo)
        {
            // Either of the two pids under the same vid counts as this model; SC07, SC07F,
            // SC08_USB and SC20 below follow the same pattern.
            return cameraInfo.IsVelsatecCamera(0x0508, 0x1FF7) ||
                   cameraInfo.IsVelsatecCamera(0x0520, 0x1FF7);
        }
        
        private static bool IsF6F98Camera([NotNull] this CameraInfo cameraInfo)
        {
            return cameraInfo.IsVelsatecCamera(0x051A, 0x1FF7) ||
                   cameraInfo.IsVelsatecCamera(0x051B, 0x1FF7);
        }

        private static bool IsSc07Camera([NotNull] this CameraInfo cameraInfo)
        {
            return cameraInfo.IsVelsatecCamera(0x0F18, 0x1FF7) || 
                   cameraInfo.IsVelsatecCamera(0x0F6E, 0x1FF7);
        }

        private static bool IsSc07FCamera([NotNull] this CameraInfo cameraInfo)
        {
            return cameraInfo.IsVelsatecCamera(0x0F59, 0x1FF7)
                || cameraInfo.IsVelsatecCamera(0x0F63, 0x1FF7);
        }

        private static bool IsSc08UsbCamera([NotNull] this CameraInfo cameraInfo)
        {
            return cameraInfo.IsVelsatecCamera(0x0F4E, 0x1FF7) ||
                cameraInfo.IsVelsatecCamera(0x0F64, 0x1FF7);
        }

        private static bool IsSc07ECamera([NotNull] this CameraInfo cameraInfo)
        {
            return cameraInfo.IsVelsatecCamera(0x0F56, 0x1FF7);
        }
        public static bool IsSc13Camera([NotNull] this CameraInfo cameraInfo)
        {
            return cameraInfo.IsVelsatecCamera(0x0F6F, 0x1FF7);
        }

        private static bool IsSc05Camera([NotNull] this CameraInfo cameraInfo)
        {
            return cameraInfo.IsVelsatecCamera(0x2289, 0x1BCF);
        }

        private static bool IsSc03Device([NotNull] this CameraInfo cameraInfo)
        {
            return cameraInfo.IsVelsatecCamera(0x1555, 0x15AA);
        }

        private static bool IsSc03CDevice([NotNull] this CameraInfo cameraInfo)
        {
            return cameraInfo.IsVelsatecCamera(0x0F05, 0x1FF7);
        }

        private static bool IsSc06Device([NotNull] this CameraInfo cameraInfo)
        {
            return cameraInfo.IsVelsatecCamera(0x0F51, 0x1FF7);
        }

        private static bool IsSc02Camera([NotNull] this CameraInfo cameraInfo)
        {
            // A case-insensitive prefix test under the current culture, so any name beginning
            // "SC02" matches whatever its ids; otherwise pid 0x8003 under vid 0x1BCF is required.
            return cameraInfo.Name.StartsWith("sc02", StringComparison.CurrentCultureIgnoreCase) || cameraInfo.IsVelsatecCamera(0x8003, 0x1BCF);
        }

        private static bool IsSc01Camera([NotNull] this CameraInfo cameraInfo)
        {
            // Whole-name comparison, not a prefix: "SC01" or "sco1" in any case matches, "sc01a"
            // does not, and then only pid 0x1001 under vid 0x1BCF counts.
            return cameraInfo.Name.Equals("sc01", StringComparison.CurrentCultureIgnoreCase) || cameraInfo.Name.Equals("sco1", StringComparison.CurrentCultureIgnoreCase) || cameraInfo.IsVelsatecCamera(0x1001, 0x1BCF);
        }

        private static bool IsSc15Device([NotNull] this CameraInfo cameraInfo)
        {
            // The pid is 2, which the x4 format writes as "0002", giving the pattern
            // "vid_1bcf.pid_0002".
            return cameraInfo.IsVelsatecCamera(2, 0x1BCF);
        }

        private static bool IsSc20Device([NotNull] this CameraInfo cameraInfo)
        {
            return cameraInfo.IsVelsatecCamera(0x0509, 0x1FF7)
                   || cameraInfo.IsVelsatecCamera(0x0500, 0x1FF7);
        }

        /// <summary>
        /// Parameter order is pid then vid, the reverse of IsSpecificCamera, so every call site
        /// above lists the pid first; swapping the two makes the pattern look for different ids. A
        /// null camera returns false before DevicePath is read.
        /// </summary>
        private static bool IsVelsatecCamera([NotNull] this CameraInfo cam, int pid, int vid)
        {
            return cam != null && IsSpecificCamera(cam.DevicePath, vid, pid);
        }

        public static bool IsSpecificCamera(this string devicePath, int vid, int pid)
        {
            if (!string.IsNullOrWhiteSpace(devicePath))
            {
                // Both ids are written as four lowercase hex digits and the match ignores case;
                // the "." matches any one character between them, such as "&". Example: vid 0x1FF7
                // with pid 0x0F18 builds "vid_1ff7.pid_0f18", which matches
                // "usb#VID_1FF7&PID_0F18&MI_00". It is a substring search, and a new Regex is
                // built on each call.
                var regex = new Regex($"vid_{vid:x4}.pid_{pid:x4}", RegexOptions.IgnoreCase);
                return regex.IsMatch(devicePath);
            }

            return false;
        }


        public static bool IsValidResolution([NotNull] this CamResolution res)
        {
            // Width must be above zero while Height only has to be nonzero.
            return res.Width > 0 && res.Height != 0;
        }

        public static uint DimensionSum([NotNull] this CamResolution resolution)
        {
            // The sum is a uint, so in an unchecked context a total past uint.MaxValue wraps
            // around. Example: 1280x720 gives 2000.
            return resolution.Width + resolution.Height;
        }

        /// <summary>
        ///     判断是否为吊装机型
        /// </summary>
        public static bool IsHangingCamera([NotNull] this CameraInfo cameraInfo)
        {
            if (cameraInfo != null)
            {
                // Calls each helper directly rather than the ordered chain; of the recognised
                // models, F2, F3, F6, F6F98, SC15 and SC20 are left out, and an unrecognised
                // camera gives false.
                if (cameraInfo.IsSc05Camera() || cameraInfo.IsSc03Device() || cameraInfo.IsSc03CDevice() ||
                    cameraInfo.IsSc07Camera() || cameraInfo.IsSc07FCamera() || cameraInfo.IsSc02Camera() ||
                    cameraInfo.IsSc01Camera() || cameraInfo.IsSc08UsbCamera() || cameraInfo.IsSc06Device() || cameraInfo.IsSc07ECamera() || cameraInfo.IsSc13Camera())
                    return true;
            }

            return false;
        }

        /// <summary>
        ///     是否支持降噪
        /// </summary>
        public static bool IsCameraDenoiseEnable([NotNull] this CameraInfo cameraInfo)
        {
            if (cameraInfo != null)
            {
                // The same set as IsHangingCamera except SC05.
                if (cameraInfo.IsSc03Device() || cameraInfo.IsSc03CDevice() || cameraInfo.IsSc07Camera() ||
                    cameraInfo.IsSc02Camera() || cameraInfo.IsSc01Camera() || cameraInfo.IsSc07FCamera()
                    || cameraInfo.IsSc07ECamera() || cameraInfo.IsSc08UsbCamera() || cameraInfo.IsSc06Device() || cameraInfo.IsSc13Camera())
                    return true;
            }
            return false;
        }

        /// <summary>
        ///     是否支持显示Mcu版本
        /// </summary>
        public static bool NeedShowMcuVersion([NotNull] this CameraInfo cameraInfo)
        {
            if (cameraInfo != null)
            {
                // Only SC03, SC03C, SC07 and SC06 qualify.
                if (cameraInfo.IsSc03Device() || cameraInfo.IsSc03CDevice() || cameraInfo.IsSc07Camera() || cameraInfo.IsSc06Device())
                    return true;
            }
            return false;
        }


        /// <summary>
        ///     是否支持超级画质
        /// </summary>
        public static bool IsCameraSuperQualityEnable([NotNull] this CameraInfo cameraInfo)
        {
            // Works by exclusion: any non-null camera, recognised or not, qualifies unless it
            // matches SC07E, SC07, SC07F or SC13.
            return cameraInfo != null && !cameraInfo.IsSc07ECamera() && !cameraInfo.IsSc07Camera() && !cameraInfo.IsSc07FCamera() && !cameraInfo.IsSc13Camera();
        }

        /// <summary>
        ///     是否支持高清适配
        /// </summary>
        public static bool IsCameraHighQualityEnabled([NotNull] this CameraInfo cameraInfo)
        {
            // True for SC01, SC02, SC03, SC03C, SC05 or SC06, each tested by its own helper.
            return cameraInfo.IsSc01Camera() || cameraInfo.IsSc02Camera() || cameraInfo.IsSc03Device() ||
                   cameraInfo.IsSc03CDevice() || cameraInfo.IsSc05Camera() || cameraInfo.IsSc06Device();
        }

        /// <summary>
        ///     判断是否支持设置帧率的机型
        /// </summary>
        public static bool IsCameraSettingFrameRateEnable([NotNull] this CameraInfo cameraInfo)
        {
            // Only SC03C and SC06 qualify; a null camera gives false.
            return cameraInfo != null && (cameraInfo.IsSc03CDevice() || cameraInfo.IsSc06Device());
        }

        /// <summary>
        /// 当前摄像头是否支持补光灯
        /// </summary>
        public static bool IsCameraWithLight()
        {
            // The main preview camera is read six times and each IsSpecificVelsatecCamera call
            // reruns the ordered chain, so a path matching several models counts only as the first
            // one listed there. Example: a path matched by both the SC05 and SC03 helpers is SC05,
            // which still qualifies.
            var sc03 = EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera.IsSpecificVelsatecCamera(VelsatecCameraType.SC03);
            var sc03c = EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera.IsSpecificVelsatecCamera(VelsatecCameraType.SC03C);
            var sc06 = EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera.IsSpecificVelsatecCamera(VelsatecCameraType.SC06);
            var sc05 = EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera.IsSpecificVelsatecCamera(VelsatecCameraType.SC05);
            var sc07 = EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera.IsSpecificVelsatecCamera(VelsatecCameraType.SC07);
            var sc13 = EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera.IsSpecificVelsatecCamera(VelsatecCameraType.SC13);

            return sc03 || sc03c || sc06 || sc05 || sc07 || sc13;
        }

        /// <summary>
        /// 判断摄像头是否支持摄像头模式
        /// </summary>
        public static bool IsCameraSupportCameraMode([NotNull] this CameraInfo cameraInfo)
        {
            // Works by exclusion like IsCameraSuperQualityEnable, and also rules out SC31, which
            // is matched by vid 0x1FF7 with pid 0x0F65 and is not part of the ordered chain.
            return !cameraInfo.IsSc07Camera() && !cameraInfo.IsSc07ECamera() && !cameraInfo.IsSc07FCamera() && !cameraInfo.IsSc31Camera() && !cameraInfo.IsSc13Camera();
        }

        /// <summary>
        /// 判断摄像头是否需要梯形矫正
        /// </summary>
        /// <param name="cameraInfo">摄像头信息</param>
        /// <returns>是否需要梯形矫正</returns>
        public static bool IsCameraNeedTrapezoidCalibrate([NotNull] this CameraInfo cameraInfo)
        {
            // Only SC07E, SC07F and SC13 need correction.
            return cameraInfo.IsSc07ECamera() || cameraInfo.IsSc07FCamera() || cameraInfo.IsSc13Camera();
        }

        /// <summary>
        /// 根据DevicePath获取摄像头PID
        /// </summary>
        /// <param name="cameraInfo">摄像头信息</param>
        /// <param name="pid">摄像头PID</param>
        /// <returns>是否获取成功</returns>
        public static bool TryGetCameraPid([NotNull] this CameraInfo cameraInfo, out string pid)
        {
            // The capture runs from "&pid_" up to the next "&", since "&" is not a word character.
            // Example: "usb#vid_1ff7&pid_0f18&mi_00" yields "0F18" after ToUpperInvariant; a path
            // whose pid is not followed by "&" gives no match and an empty pid.
            var regex = new Regex("&pid_(\\w+)&", RegexOptions.IgnoreCase);
            var match = regex.Match(cameraInfo.DevicePath);
            pid = match.Success ? match.Groups[1].Value.ToUpperInvariant() : string.Empty;

            return match.Success;
        }

        /// <summary>
        ///     当前的摄像头是否是SC31
        /// </summary>
        public static bool IsSc31Camera(this CameraInfo cameraInfo)
        {
            // Unlike the model helpers, this passes vid then pid straight to IsSpecificCamera,
            // building "vid_1ff7.pid_0f65".
            return IsSpecificCamera(cameraInfo.DevicePath, 0x1FF7, 0x0F65);
        }

        /// <summary>
        ///     判断设备路径是否属于本品牌摄像头
        /// </summary>
        public static bool IsVelsatecCamera(string devicePath)
        {
            if (!string.IsNullOrWhiteSpace(devicePath))
            {
                // Any path containing "vid_1ff7" in any case matches, whatever its pid, so every
                // 0x1FF7 model above counts, and so do unlisted ones.
                var regex = new Regex("vid_1ff7", RegexOptions.IgnoreCase);
                return regex.IsMatch(devicePath);
            }

            return false;
        }

        /// <summary>
        ///     摄像头是否默认进行水平翻转
        /// </summary>
        public static bool IsCameraFlipHDefault(this CameraInfo cameraInfo)
        {
            // Example: an SC20 path, pid 0x0509 under vid 0x1FF7, flips by default, while an SC07
            // path does not because IsHangingCamera includes SC07; a path under vid 0x1BCF never
            // flips.
            return IsVelsatecCamera(cameraInfo.DevicePath) && !IsHangingCamera(cameraInfo);
        }

        private static bool IsCurrentCameraTypeEquals(this CameraInfo cameraInfo, VelsatecCameraType type)
        {
            return cameraInfo.IsSpecificVelsatecCamera(type);
        }
    }
}
