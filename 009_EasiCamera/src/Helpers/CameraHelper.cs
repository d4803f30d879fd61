/*
 * Reads the resolutions a camera device supports and narrows them to a short list for the user to
 * choose from, then picks a start resolution. The device query runs on a background thread under a
 * 500 ms limit, and its full result is also written into CameraInfo.AllResolutions. The list is
 * built by fitting each candidate through TryGetFitestResolutionWithList, then by adapter and
 * camera-model overrides, and finally by the ShowAllResolutions setting. GetCurrentInitResolution
 * reads info.Resolutions together with the saved configuration.
 */
using System.Linq;

namespace EasiCamera.Helpers
{
    public static class CameraHelper
    {
        /// <summary>
        /// result is true unless the query misses the deadline. An exception inside the query, or a
        /// missing VideoInputService, still gives true with an empty list.
        /// </summary>
        public static System.Collections.Generic.IList<CamResolution> GetCameraResolutions(string devicePath, out bool result)
        {
            Sytazo.IO.Log.Info("准备获取设备 " + devicePath + " 的分辨率！");
            if (string.IsNullOrEmpty(devicePath))
            {
                throw new System.ArgumentNullException(nameof(devicePath));
            }
            result = true;
            var resolutions = new System.Collections.Generic.List<CamResolution>();
            // The query runs on its own thread so that a device that stops responding cannot block
            // the caller beyond the Join timeout.
            var thread = new System.Threading.Thread(() =>
            {
                try
                {
                    var stopwatch = new System.Diagnostics.Stopwatch();
                    stopwatch.Start();
                    var available = Sytazo.MediaDevice.Services.DeviceServiceManager.VideoInputService?.GetAllAvailableResolution(devicePath);
                    stopwatch.Stop();
                    Sytazo.IO.Log.Info(string.Format("获取分辨率耗时:{0} 分辨率数量：{1}", stopwatch.ElapsedMilliseconds, available != null ? available.Count : 0));
                    if (available != null && available.Any())
                    {
                        available.ToList().ForEach(r => resolutions.Add(new CamResolution { Width = (uint)r.Width, Height = (uint)r.Height }));
                    }
                }
                catch (System.Exception)
                {
                }
            })
            {
                Priority = System.Threading.ThreadPriority.Highest,
                IsBackground = true
            };
            thread.Start();
            // Waits at most 500 ms. On timeout, result becomes false, the thread is aborted, and
            // the list is returned as it stands.
            if (!thread.Join(500))
            {
                result = false;
                thread.Abort();
                Sytazo.IO.Log.Info("GetAllAvailableResolution Timeout!!");
            }
            return resolutions;
        }

        /// <summary>
        /// When the camera has no known resolutions, the target is accepted unchanged and true is
        /// returned. Any exception is logged and gives false.
        /// </summary>
        public static bool TryGetFitestResolution(CameraInfo info, CamResolution targetResolution, out CamResolution resolution)
        {
            if (info == null)
            {
                throw new System.ArgumentNullException(nameof(info));
            }
            resolution = default(CamResolution);
            try
            {
                var allResolutions = info.AllResolutions;
                if (!allResolutions.Any())
                {
                    resolution = targetResolution;
                    return true;
                }
                return TryGetFitestResolutionWithList(info, targetResolution, allResolutions.ToList(), out resolution);
            }
            catch (System.Exception ex)
            {
                Sytazo.IO.Log.Warn("[TryGetFitestResolution]Calculate error", ex);
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the chosen resolution passes CameraExtension.IsValidResolution.
        /// Exceptions are logged and also give false.
        /// </summary>
        public static bool TryGetFitestResolutionWithList(CameraInfo info, CamResolution targetResolution, System.Collections.Generic.List<CamResolution> res, out CamResolution resolution)
        {
            if (info == null)
            {
                throw new System.ArgumentNullException(nameof(info));
            }
            resolution = default(CamResolution);
            bool isValid = false;
            try
            {
                // A match needs the absolute differences to sum to zero, which means width and
                // height are both equal. The unsigned difference is cast to int before Abs. For
                // example, 1280 minus 1920 wraps to 4294966656 as uint, becomes -640 as int, and
                // Abs gives 640.
                if (res.Any(r => System.Math.Abs((int)(r.Width - targetResolution.Width)) + System.Math.Abs((int)(r.Height - targetResolution.Height)) == 0))
                {
                    resolution = targetResolution;
                }
                else
                {
                    // With no exact match, ResolutionAdapter supplies the resolution for this
                    // camera.
                    resolution = ResolutionAdapter.GetActualCamResolution(info, resolution);
                }
                isValid = CameraExtension.IsValidResolution(resolution);
            }
            catch (System.Exception ex)
            {
                Sytazo.IO.Log.Warn("[TryGetFitestResolution]Calculate error", ex);
            }
            return isValid;
        }

        /// <summary>
        /// The same list, for callers that don't need to know whether the query timed out.
        /// </summary>
        public static System.Collections.Generic.List<CamResolution> GetSpecifiedResolutions(CameraInfo info)
        {
            return GetSpecifiedResolutions(info, out _);
        }

        /// <summary>
        /// Sorting by DimensionSum makes the last entry the largest. info.AllResolutions is
        /// replaced even when the query times out and returns an empty list.
        /// </summary>
        public static System.Collections.Generic.List<CamResolution> GetSpecifiedResolutions(CameraInfo info, out bool result)
        {
            if (info == null)
            {
                throw new System.ArgumentNullException(nameof(info));
            }
            var specified = new System.Collections.Generic.List<CamResolution>();
            var res = GetCameraResolutions(info.DevicePath, out result).OrderBy(r => CameraExtension.DimensionSum(r)).ToList();
            info.AllResolutions.Clear();
            info.AllResolutions.AddRange(res);
            if (res != null && res.Any())
            {
                var max = res.LastOrDefault();
                var candidates = new System.Collections.Generic.List<CamResolution> { max };
                // If the largest size is itself one of the reserved values, all reserved values
                // become the candidates. Otherwise they are added next to it only if at least one
                // is not larger than it. If every reserved value is larger, only the largest size
                // is fitted.
                if (ReservedValues.Resolutions.Any(r => r.Width == max.Width && r.Height == max.Height))
                {
                    candidates = ReservedValues.Resolutions.ToList();
                }
                else if (!ReservedValues.Resolutions.All(r => CameraExtension.DimensionSum(r) > CameraExtension.DimensionSum(max)))
                {
                    candidates.AddRange(ReservedValues.Resolutions);
                }
                if (candidates.Any())
                {
                    var fitted = new System.Collections.Generic.List<CamResolution>();
                    candidates.ForEach(candidate =>
                    {
                        CamResolution fit;
                        if (TryGetFitestResolutionWithList(info, candidate, res, out fit))
                        {
                            fitted.Add(fit);
                        }
                    });
                    // Duplicates from several candidates that fit to the same size are dropped,
                    // and the list ends up largest first.
                    specified = fitted.Distinct()
                        .Where(r => CameraExtension.IsValidResolution(r))
                        .OrderByDescending(r => CameraExtension.DimensionSum(r))
                        .ToList();
                }
            }
            specified = HandleSpecialCamera(info, specified);
            // This setting overrides everything above and returns the full query result in
            // ascending order.
            if (EC.AppConfig.ConfigData.ShowAllResolutions)
            {
                specified = new System.Collections.Generic.List<CamResolution>(res);
            }
            return specified;
        }

        /// <summary>
        /// An adapter-specific resolution replaces the whole list with that single entry. After
        /// that, cameras matched by IsSc13Camera lose every entry of width 1920.
        /// </summary>
        private static System.Collections.Generic.List<CamResolution> HandleSpecialCamera(CameraInfo info, System.Collections.Generic.List<CamResolution> resolutions)
        {
            CamResolution? specific = ResolutionAdapter.GetSpecificCamResolution(info);
            if (specific.HasValue)
            {
                resolutions = new System.Collections.Generic.List<CamResolution> { specific.Value };
            }
            if (CameraExtension.IsSc13Camera(info))
            {
                resolutions.RemoveAll(r => r.Width == 1920u);
            }
            return resolutions;
        }

        /// <summary>
        /// Keeps sizes whose width-to-height ratio is 4:3 within 1e-05 and whose DimensionSum is at
        /// least 2800. For example, 1600x1200 gives 1.3333 and passes the ratio test, while
        /// 1920x1080 gives 1.7778 and fails. The last match is always kept, and the HashSet drops
        /// repeats.
        /// </summary>
        private static System.Collections.Generic.List<CamResolution> SearchFourToThreeResolutions(System.Collections.Generic.IList<CamResolution> sourceResolutions)
        {
            var found = new System.Collections.Generic.HashSet<CamResolution>();
            var fourToThree = sourceResolutions
                .Where(r => Sytazo.Mathematics.Nearly.Equals((double)r.Width / r.Height, 4.0 / 3.0, 1e-05) && CameraExtension.DimensionSum(r) >= 2800u)
                .ToList();
            if (fourToThree.Any())
            {
                found.Add(fourToThree.LastOrDefault());
                for (int i = 0; i < fourToThree.Count; i++)
                {
                    if (CameraExtension.DimensionSum(fourToThree[i]) == 3360u || CameraExtension.DimensionSum(fourToThree[i]) == 2800u)
                    {
                        found.Add(fourToThree[i]);
                    }
                }
            }
            return found.ToList();
        }

        public static CamResolution GetCurrentInitResolution(CameraInfo info)
        {
            if (info == null)
            {
                throw new System.ArgumentNullException(nameof(info));
            }
            // Returns default(CamResolution) when the camera lists no resolutions.
            var resolutions = info.Resolutions.ToList();
            var initResolution = default(CamResolution);
            if (!resolutions.Any())
            {
                return initResolution;
            }
            // The saved FinalResolution is reused only when the camera name equals the configured
            // OldCamera and that resolution is still offered.
            if (info.Name == EC.AppConfig.ConfigData.OldCamera && resolutions.Contains(EC.AppConfig.ConfigData.FinalResolution))
            {
                initResolution = EC.AppConfig.ConfigData.FinalResolution;
            }
            else
            {
                Sytazo.IO.Log.Info(string.Format("Last camera name is {0}, and final resolution is {1}", EC.AppConfig.ConfigData.LastCamera, EC.AppConfig.ConfigData.FinalResolution));
                var reserved = resolutions.FirstOrDefault(r => ReservedValues.Resolutions.Contains(r));
                // FirstOrDefault gives default(CamResolution) when no reserved value is offered.
                // That default goes through IsValidResolution before falling back to the first
                // listed resolution.
                initResolution = CameraExtension.IsValidResolution(reserved) ? reserved : resolutions[0];
            }
            return initResolution;
        }
    }
}
