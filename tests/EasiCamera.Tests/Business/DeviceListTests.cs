using System;
using System.IO;
using System.Linq;
using Xunit;

namespace EasiCamera.Tests.Business
{
    /// <summary>
    /// The device list follows the cameras plugged in (the video-input stand-in's folder); the
    /// blackboard camera (1BCF:0001) shows only beside its partner (1BCF:8003), and a lone camera
    /// becomes the main one.
    /// </summary>
    [Collection("Business")]
    public class DeviceListTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own camera folder.
        /// </summary>
        private readonly string _cameras = Program.NewFolder();

        public DeviceListTests()
        {
            Program.Start();
            // This variable is process-wide. MultimediaUtil reads it on every access, so the
            // cameras change as soon as a file is written.
            Environment.SetEnvironmentVariable("WPFMEDIAKIT_VIDEO_DEVICES", _cameras);
        }

        private void Plug(string name, string vidPid)
        {
            File.WriteAllText(Path.Combine(_cameras, name),
                $@"\\?\usb#{vidPid}&mi_00#6&2c5b2a1&0&0000#{{65e8773d-8f56-11d0-a3b9-00a0c9223196}}\global");
        }

        [Fact]
        public void BlackboardCamera_ShowsOnlyBesideItsPartner()
        {
            var devices = EC.CameraApi.DeviceViewModel;
            Plug("Webcam", "vid_046d&pid_0825");
            Plug("Blackboard", "vid_1bcf&pid_0001");

            // The partner is not plugged yet, so the blackboard camera is left out of the list.
            Assert.False(devices.IsDeviceListSync(out var plugged));
            Assert.Equal(new[] { "Webcam" }, plugged.Select(c => c.Name));

            Plug("Blackboard partner", "vid_1bcf&pid_8003");
            devices.IsDeviceListSync(out plugged);

            Assert.Equal(new[] { "Blackboard", "Blackboard partner", "Webcam" }, plugged.Select(c => c.Name));
        }

        [Fact]
        public void LoneCamera_BecomesTheMainOne()
        {
            var devices = EC.CameraApi.DeviceViewModel;
            Plug("Webcam", "vid_046d&pid_0825");
            Plug("Other", "vid_046d&pid_0826");
            devices.IsDeviceListSync(out var plugged);
            // MultimediaUtil orders the files by path, so "Other" comes before "Webcam": index 0
            // is Other and index 1 is Webcam.
            var webcam = plugged[1];
            var other = plugged[0];

            devices.Cameras.Add(webcam);
            devices.AllCameras.Add(webcam);
            devices.Cameras.Add(other);
            devices.AllCameras.Add(other);

            Assert.True(webcam.IsMainCamera);
            Assert.False(other.IsMainCamera);
            // Both plugged cameras are now in Cameras and AllCameras, so the list is in sync.
            Assert.True(devices.IsDeviceListSync(out _));

            devices.SetMainCamera(other);
            devices.RemoveWiredCamera(webcam);

            Assert.Equal(new GeneralCameraInfo[] { other }, devices.AllCameras);
            Assert.True(other.IsMainCamera && !webcam.IsMainCamera);
            // Webcam's file is still in the folder but it has left AllCameras, so the list no
            // longer matches.
            Assert.False(devices.IsDeviceListSync(out _));
            // The view model is shared with the later tests, so this camera is removed too.
            devices.RemoveWiredCamera(other);
        }

        [Fact]
        public void SavedRotation_SurvivesTwoStarts()
        {
            var first = new AppConfigData { LastestCamRotation = 90 };
            new AppConfigData();

            // The third instance still reads 90, so building the second one did not overwrite the
            // saved value.
            Assert.Equal(90.0, new AppConfigData().LastestCamRotation);
            // Puts the rotation back to 0 so the shared configuration folder holds no rotation for
            // later tests.
            first.LastestCamRotation = 0;
        }
    }
}
