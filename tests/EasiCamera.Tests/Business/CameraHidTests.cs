/*
 * Drives an SC03 camera's HID component through a device folder that HidDevices reads. Each test
 * starts the shared services, points HidDevices at a new folder holding one device, and switches
 * the camera API to the SC03. The reports the component sends appear as lines of written.txt,
 * which the tests poll, and the tests feed it reports through DataProcess.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using DirectShowLib;
using EasiCamera.Business;
using HidLibrary;
using Xunit;

namespace EasiCamera.Tests.Business
{
    /// <summary>
    /// An SC03 camera talks over HID (1FF7:0F16): reports start BB CC, then the type (01 key, 02 LED
    /// state, 04 heartbeat, 05 LED answer, 06 MCU version) and a sub-code; states sit at byte 6.
    /// </summary>
    [Collection("Business")]
    public class CameraHidTests
    {
        /// <summary>
        /// The camera the tests switch to; its controller's HID component is the one the tests
        /// drive.
        /// </summary>
        private static readonly CameraInfo Sc03 = new CameraInfo(new DsDevice("USB Camera",
            @"\\?\usb#vid_15aa&pid_1555&mi_00#6&2c5b2a1&0&0000#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\global"));

        /// <summary>
        /// The file where the device's writes land, one report per line.
        /// </summary>
        private readonly string _written;

        public CameraHidTests()
        {
            Program.Start();
            var devices = Program.NewFolder();
            // This sub-folder, named for the SC03's HID id, is the only device HidDevices
            // enumerates, so Report's First() picks it.
            _written = Path.Combine(Directory.CreateDirectory(Path.Combine(devices, "vid_1ff7&pid_0f16")).FullName, "written.txt");
            Environment.SetEnvironmentVariable(HidDevices.FolderVariable, devices);
            EC.CameraApi.CreateCameraController(Sc03);
            // Disabling the camera's controller on a switch takes its video element (WPF).
            EC.CameraApi.CurrentCameraController = null;
            EC.CameraApi.SwitchCameraController(Sc03);
        }

        private static IHidComponent Hid => EC.CameraApi.CurrentCameraController.HidComponent;

        private static HidReport Report(params byte[] data) => new HidReport(HidDevices.Enumerate().First(), data, HidDeviceData.ReadStatus.Success);

        private string[] Written(int count)
        {
            // Polls at most 100 times, 50 ms apart, which is about 5 seconds. Whatever lines exist
            // then are returned, so too few lines fail the caller's assert instead of hanging.
            for (var i = 0; i < 100 && Lines().Length < count; i++)
            {
                Thread.Sleep(50);
            }
            return Lines();
        }

        /// <summary>
        /// Reads the file open to writing: the device's write fails, and is lost, while a reader
        /// keeps it out (Mono checks sharing within the process).
        /// </summary>
        private string[] Lines()
        {
            if (!File.Exists(_written))
            {
                return new string[0];
            }
            using (var reader = new StreamReader(new FileStream(_written, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                // Empty entries are dropped, so a trailing newline adds no line.
                return reader.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        [Fact]
        public void Camera_IsAskedItsStateAndItsFillLightTurnsOn()
        {
            // Connecting writes these three reports, and the sort keeps the check from depending
            // on their order.
            Assert.Equal(new[] { "AA BB CC 02", "AA BB CC 03 02 01 00 01", "AA BB CC 06" }, Written(3).OrderBy(l => l));

            Hid.TurnOnLight();
            Hid.TurnOnLight(3);

            // Skip(3) keeps the two writes made by the light calls. The second one carries the
            // level 3 as an extra byte.
            Assert.Equal(new[] { "AA BB CC 02 02 02 00 01", "AA BB CC 02 02 02 00 01 03" }, Written(5).Skip(3).OrderBy(l => l));
            Assert.True(EC.CameraApi.IsLedOn);
        }

        [Fact]
        public void LedState_IsTakenFromTheCurrentCameraOnly()
        {
            var other = new CommonHidComponent(0x1FF7, 0x0F05);
            // A state report (type 02) with 0x01 at byte 6 turns the light on only for the current
            // camera's component.
            Hid.DataProcess(Report(0xBB, 0xCC, 0x02, 0x00, 0, 0, 0x01, 0, 0));
            other.DataProcess(Report(0xBB, 0xCC, 0x02, 0x00, 0, 0, 0x01, 0, 0));

            Assert.True(Hid.IsLedOn);
            Assert.False(other.IsLedOn);

            // The answer to a light command counts from any camera.
            other.DataProcess(Report(0xBB, 0xCC, 0x05, 0x00, 0, 0, 0x01, 0));
            Hid.DataProcess(Report(0xBB, 0xCC, 0x05, 0x00, 0, 0, 0x00, 0));

            Assert.True(other.IsLedOn);
            Assert.False(Hid.IsLedOn);
            Assert.False(EC.CameraApi.IsLedOn);
        }

        [Fact]
        public void McuVersion_IsReadAsHexDigits()
        {
            string updated = null;
            Hid.OnMcuVersionUpdate += (sender, version) => updated = version;

            // Bytes 6 to 9 become hex pairs, so 01 02 0A FF gives "01020AFF". The shorter second
            // report and the third, which starts AA instead of BB CC, leave the version unchanged.
            Hid.DataProcess(Report(0xBB, 0xCC, 0x06, 0x00, 0, 0, 0x01, 0x02, 0x0A, 0xFF, 0, 0));
            Hid.DataProcess(Report(0xBB, 0xCC, 0x06, 0x00, 0, 0, 0x09, 0x09, 0x09, 0x09, 0));
            Hid.DataProcess(Report(0xAA, 0xCC, 0x06, 0x00, 0, 0, 0x09, 0x09, 0x09, 0x09, 0, 0));

            Assert.Equal("01020AFF", updated);
            Assert.Equal("01020AFF", EC.CameraApi.McuVersion);
        }

        [Fact]
        public void Heartbeat_IsAnswered()
        {
            // Waits for the three connect writes, so the heartbeat's answer is the fourth line.
            Written(3);

            Hid.DataProcess(Report(0xBB, 0xCC, 0x04, 0x01));

            Assert.Equal("AA BB CC 04 00", Written(4)[3]);
        }
    }
}
