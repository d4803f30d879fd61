/*
 * Builds CameraInfo objects from DirectShow devices whose paths wrap a given vid/pid pair, then
 * checks model detection and the features that depend on the model. The Camera helper is also used
 * by ResolutionTests.
 */
using DirectShowLib;
using Xunit;

namespace EasiCamera.Tests.Core
{
    /// <summary>
    /// The model of a camera comes from "vid_XXXX&amp;pid_XXXX" in its DirectShow device path; a few
    /// older models also by name.
    /// </summary>
    public class CameraModelTests
    {
        /// <summary>
        /// Only the vid/pid part of the path changes from case to case; {{ and }} in the
        /// interpolated string give literal braces around the interface GUID.
        /// </summary>
        internal static CameraInfo Camera(string name, string vidPid) =>
            new CameraInfo(new DsDevice(name, $@"\\?\usb#{vidPid}&mi_00#6&2c5b2a1&0&0000#{{65e8773d-8f56-11d0-a3b9-00a0c9223196}}\global"));

        /// <summary>
        /// The upper-case row shows that the path match ignores case, and several pids can map to
        /// one model.
        /// </summary>
        [Theory]
        [InlineData("vid_1ff7&pid_0f18", VelsatecCameraType.SC07)]
        [InlineData("VID_1FF7&PID_0F6E", VelsatecCameraType.SC07)]
        [InlineData("vid_1ff7&pid_0f59", VelsatecCameraType.SC07F)]
        [InlineData("vid_15aa&pid_1555", VelsatecCameraType.SC03)]
        [InlineData("vid_1bcf&pid_2289", VelsatecCameraType.SC05)]
        [InlineData("vid_1bcf&pid_0002", VelsatecCameraType.SC15)]
        [InlineData("vid_0bda&pid_5876", VelsatecCameraType.F2Camera)]
        public void DevicePath_GivesModel(string vidPid, VelsatecCameraType type)
        {
            Assert.True(Camera("USB Camera", vidPid).IsVelsatecCamera(out var found));
            Assert.Equal(type, found);
        }

        [Fact]
        public void OlderModels_AreKnownByName()
        {
            // Both cameras carry vid_046d&pid_0825, which matches no model by path, so only the
            // name can make these pass.
            Assert.True(Camera("SC02-Pro", "vid_046d&pid_0825").IsSpecificVelsatecCamera(VelsatecCameraType.SC02));
            Assert.True(Camera("sco1", "vid_046d&pid_0825").IsSpecificVelsatecCamera(VelsatecCameraType.SC01));
        }

        [Fact]
        public void OtherCamera_IsUnknown()
        {
            // The out value is None when no model matches.
            Assert.False(Camera("Integrated Webcam", "vid_046d&pid_0825").IsVelsatecCamera(out var found));
            Assert.Equal(VelsatecCameraType.None, found);
        }

        [Fact]
        public void Features_FollowTheModel()
        {
            var sc13 = Camera("USB Camera", "vid_1ff7&pid_0f6f");
            var sc31 = Camera("USB Camera", "vid_1ff7&pid_0f65");

            Assert.True(sc13.IsCameraNeedTrapezoidCalibrate());
            Assert.False(sc13.IsCameraSupportCameraMode());
            Assert.True(sc31.IsSc31Camera());
            // IsSpecificCamera takes the vendor id first and the product id second, so the swapped
            // pair fails.
            Assert.True(sc31.DevicePath.IsSpecificCamera(0x1FF7, 0x0F65));
            Assert.False(sc31.DevicePath.IsSpecificCamera(0x0F65, 0x1FF7));
        }
    }
}
