/*
 * Checks how camera resolutions are read and fitted. The list for a device is read from a file in
 * the folder named by WPFMEDIAKIT_VIDEO_DEVICES, and fitting either keeps a target the camera
 * offers or falls back to a fixed value for each model.
 */
using System;
using System.IO;
using System.Linq;
using EasiCamera.Helpers;
using Xunit;

namespace EasiCamera.Tests.Core
{
    /// <summary>
    /// Resolutions are read from the camera (here the video-input stand-in, fed through
    /// WPFMEDIAKIT_VIDEO_DEVICES) and fitted per model.
    /// </summary>
    public class ResolutionTests
    {
        /// <summary>
        /// Shared as the target; the comparisons below treat resolutions with equal width and
        /// height as equal.
        /// </summary>
        private static readonly CamResolution FullHd = new CamResolution { Width = 1920, Height = 1080 };

        [Fact]
        public void CameraResolutions_AreReadFromTheDevice()
        {
            var camera = CameraModelTests.Camera("USB Camera", "vid_1ff7&pid_0f18");
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            // The file is named after the device; line one is its path and line two a
            // comma-separated WidthxHeight list.
            File.WriteAllLines(Path.Combine(folder, "USB Camera"), new[] { camera.DevicePath, "3840x2160,1920x1080" });
            Environment.SetEnvironmentVariable("WPFMEDIAKIT_VIDEO_DEVICES", folder);

            var resolutions = CameraHelper.GetCameraResolutions(camera.DevicePath, out var inTime);

            Assert.True(inTime);
            // Widths come back in file order, 3840 then 1920.
            Assert.Equal(new uint[] { 3840, 1920 }, resolutions.Select(r => r.Width));
            // An empty device path throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => CameraHelper.GetCameraResolutions("", out _));
        }

        [Fact]
        public void Fitting_KeepsAnOfferedTarget()
        {
            var camera = CameraModelTests.Camera("USB Camera", "vid_1ff7&pid_0f18");
            // Adding the target to AllResolutions makes it offered, so fitting returns it
            // unchanged.
            camera.AllResolutions.Add(FullHd);

            Assert.True(CameraHelper.TryGetFitestResolution(camera, FullHd, out var fitted));
            Assert.Equal(FullHd, fitted);
        }

        [Fact]
        public void Fitting_WithoutOfferedTarget_FailsButForSc07F()
        {
            var offered = new[] { new CamResolution { Width = 640, Height = 480 } }.ToList();
            var ordinary = CameraModelTests.Camera("USB Camera", "vid_1ff7&pid_0f18");
            var sc07F = CameraModelTests.Camera("USB Camera", "vid_1ff7&pid_0f63");

            // With only 640x480 offered, an ordinary model fails, while pid 0f63 gets 2400x2096, a
            // value that is not in the list.
            Assert.False(CameraHelper.TryGetFitestResolutionWithList(ordinary, FullHd, offered, out _));
            Assert.True(CameraHelper.TryGetFitestResolutionWithList(sc07F, FullHd, offered, out var actual));
            Assert.Equal(new CamResolution { Width = 2400, Height = 2096 }, actual);
            Assert.Equal(new CamResolution { Width = 3648, Height = 2448 }, ResolutionAdapter.GetSpecificCamResolution(sc07F));
            Assert.Null(ResolutionAdapter.GetSpecificCamResolution(ordinary));
        }
    }
}
