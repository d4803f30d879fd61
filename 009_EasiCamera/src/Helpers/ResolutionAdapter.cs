/*
 * Replaces camera resolutions for particular camera models. Each method checks the CameraInfo
 * against specific models and returns a fixed size on a match. Otherwise it returns the current
 * value passed in, or null in the case of GetSpecificCamResolution. The methods serve different
 * purposes (specific, actual, initial and capture size), so one camera can get different values
 * from each: SC07F gets 3648x2448, 2400x2096 and 4208x3120. The checks run in order, and the first
 * match wins.
 */
namespace EasiCamera.Helpers
{


    public static class ResolutionAdapter
    {
        // x960A.90.01102 面板上的实际相机输出分辨率为 3648x2448. 虽然驱动给到APP的是 3264x2448, 不过驱动图像处理后的输出也是 3648x2448
        // x960C、CT8960 面板上的实际相机输出分辨率为 3120x2340. 分辨率经过驱动处理了，APP拿到数据是 2048x1536
        public static CamResolution? GetSpecificCamResolution(CameraInfo info)
        {
            if (info.IsSpecificVelsatecCamera(VelsatecCameraType.SC07F))
            {
                return new CamResolution
                {
                    Width = 3648,
                    Height = 2448,
                };
            }

            if (info.IsSc31Camera())
            {
                return new CamResolution
                {
                    Width = 3120,
                    Height = 2340,
                };
            }

            // Null tells the caller that no override applies to this camera.
            return null;
        }

        public static CamResolution GetActualCamResolution(CameraInfo info, CamResolution current)
        {
            if (info.IsSpecificVelsatecCamera(VelsatecCameraType.SC07F))
            {
                return new CamResolution
                {
                    Width = 2400,
                    Height = 2096,
                };
            }


            // Only SC07F is remapped here; every other camera keeps the resolution passed in.
            return current;
        }

        public static CamResolution GetInitCamResolution(CameraInfo info, CamResolution current)
        {
            if (info.IsSpecificVelsatecCamera(VelsatecCameraType.SC13))
            {
                return new CamResolution
                {
                    Width = 3264,
                    Height = 2448,
                };
            }

            return current;
        }

        // 新相机不经过驱动处理
        public static CamResolution GetCaptureCamResolution(CameraInfo info, CamResolution current)
        {
            // SC07F and SC13 both map to 4208x3120, while SC07E maps to 4224x3120.
            if (info.IsSpecificVelsatecCamera(VelsatecCameraType.SC07F))
            {
                return new CamResolution
                {
                    Width = 4208,
                    Height = 3120,
                };
            }

            if (info.IsSpecificVelsatecCamera(VelsatecCameraType.SC07E))
            {
                return new CamResolution
                {
                    Width = 4224,
                    Height = 3120,
                };
            }

            if (info.IsSpecificVelsatecCamera(VelsatecCameraType.SC13))
            {
                return new CamResolution
                {
                    Width = 4208,
                    Height = 3120,
                };
            }

            return current;
        }
    }
}
