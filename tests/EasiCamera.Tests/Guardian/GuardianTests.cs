/*
 * Starts the guardian as a separate Mono process under a virtual X display, in a scratch folder
 * next to a natively compiled EasiCamera.exe. That executable's calls.txt is read as one line per
 * call made into it. HID devices are folders under Devices: input reports are files dropped into a
 * device's "in" folder, and what the guardian writes to a device shows up in written.txt. The
 * tests sync only by polling the log, calls.txt and written.txt with WaitFor. Dispose signals the
 * whole process group and deletes the scratch tree.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using EasiCamera.Communication.Remoting;
using EasiCameraGuardian_WinForm;
using HidLibrary;
using Xunit;

namespace EasiCamera.Tests.Guardian
{
    /// <summary>
    /// The guardian started as the README says (<c>xvfb-run -a mono EasiCameraGuardian.exe</c>), from a
    /// folder of its own that holds the EasiCamera.exe test double (EasiCamera.c); its stand-in HID
    /// devices and its application-data folder are folders of the test. It shares the fixed UDP port
    /// and Remoting name with the 005 tests, so it runs in their collection.
    /// </summary>
    [Collection("Communication")]
    public class GuardianTests : IDisposable
    {
        /// <summary>
        /// Device folder names. Sc13's ids match the 0x1FF7 and 0x0F6F passed to VelsatecCamService
        /// directly.
        /// </summary>
        private const string Sc03 = "vid_1ff7&pid_0f16";
        private const string Sc13 = "vid_1ff7&pid_0f6f";
        /// <summary>
        /// The calls.txt line expected when a key press, a cover opening or a wireless key launches
        /// the program.
        /// </summary>
        private const string Started = "-call_from_background 1";
        /// <summary>
        /// The written.txt line expected after a Key3 flash of the touch LEDs.
        /// </summary>
        private const string Flash = "AA BB CC 03 02 01 00 02";
        /// <summary>
        /// Input reports exactly as the device files hold them. The test names say which event each
        /// one is used for.
        /// </summary>
        private static readonly byte[] Key3 = { 0xBB, 0xCC, 0x01, 0x03 };
        private static readonly byte[] Heartbeat = { 0xBB, 0xCC, 0x04, 0x01 };
        private static readonly byte[] CoverOpened = { 0xBB, 0xCC, 0x0C, 0x01 };
        private static readonly byte[] CoverClosed = { 0xBB, 0xCC, 0x0C, 0x00 };
        private static readonly string Bin = Path.GetDirectoryName(typeof(GuardianTests).Assembly.Location);
        /// <summary>
        /// Created when the instance is built, so every test gets its own tree.
        /// </summary>
        private readonly string _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "guardian" + Guid.NewGuid().ToString("N"))).FullName;
        private Process _guardian;
        private int _reports;

        private string App => Path.Combine(_root, "app");

        private string Devices => Path.Combine(_root, "devices");

        /// <summary>
        /// Under Mono, ApplicationData follows XDG_CONFIG_HOME, which Start points at
        /// _root/appdata. A log that doesn't exist yet reads as empty, so polling can begin before
        /// the guardian writes.
        /// </summary>
        private string Log => Text(Path.Combine(_root, "appdata", "Velsatec", "ECGuardian", "Log", "all_info.txt"));

        private string[] Calls => Lines(Path.Combine(App, "calls.txt"));

        private static string Text(string path) => File.Exists(path) ? File.ReadAllText(path) : string.Empty;

        /// <summary>
        /// Drops the last element after splitting. "a\nb\n" gives ["a","b"], an empty file gives
        /// [], and a trailing line without its newline is not counted yet.
        /// </summary>
        private static string[] Lines(string path)
        {
            var lines = Text(path).Split('\n');
            return lines.Take(lines.Length - 1).ToArray();
        }

        private static void WaitFor(Func<bool> condition, int milliseconds = 15000)
        {
            Assert.True(SpinWait.SpinUntil(condition, milliseconds));
        }

        private void Start(int doubleSeconds = 0)
        {
            Directory.CreateDirectory(App);
            Directory.CreateDirectory(Devices);
            // The guardian runs from App, so its own folder holds the compiled EasiCamera.exe.
            File.Copy(Path.Combine(Bin, "EasiCameraGuardian.exe"), Path.Combine(App, "EasiCameraGuardian.exe"));
            File.Copy(Path.Combine(Bin, "EasiCameraGuardian.exe.config"), Path.Combine(App, "EasiCameraGuardian.exe.config"));
            // Waits for gcc so the executable exists before the guardian starts.
            Process.Start("gcc", $"-o \"{Path.Combine(App, "EasiCamera.exe")}\" \"{Path.Combine(Bin, "Guardian", "EasiCamera.c")}\"").WaitForExit();
            // setsid makes the started process lead a new process group, which Dispose signals
            // through the negative id.
            var start = new ProcessStartInfo("setsid", "xvfb-run -a mono EasiCameraGuardian.exe") { WorkingDirectory = App, UseShellExecute = false };
            // MONO_PATH lets the copied guardian load its assemblies from the test's bin folder.
            start.EnvironmentVariables["MONO_PATH"] = Bin;
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(_root, "appdata");
            // Points the HID layer at the device folders, and the next line sends wireless
            // discovery to loopback. Environment variables are inherited by every child of the
            // guardian.
            start.EnvironmentVariables[HidDevices.FolderVariable] = Devices;
            start.EnvironmentVariables["EASICAMERA_DISCOVERY_ADDRESS"] = "127.0.0.1";
            start.EnvironmentVariables["EASICAMERA_DOUBLE_SECONDS"] = doubleSeconds.ToString();
            _guardian = Process.Start(start);
            // Loaded: the first registration pass, the key handlers, then the wireless discovery.
            WaitFor(() => Log.Contains("Udp Initialize Successfully."));
        }

        /// <summary>
        /// Plugs in a device that holds these input reports.
        /// </summary>
        private string Plug(string name, params byte[][] reports)
        {
            // The device is built in _root and then moved in one rename, so it never appears
            // without its "in" folder.
            var staged = Directory.CreateDirectory(Path.Combine(_root, name)).FullName;
            Directory.CreateDirectory(Path.Combine(staged, "in"));
            var device = Path.Combine(Devices, name);
            Directory.Move(staged, device);
            foreach (var report in reports)
            {
                Report(device, report);
            }
            return device;
        }

        private void Report(string device, byte[] report)
        {
            var staged = Path.Combine(_root, "report");
            File.WriteAllBytes(staged, report);
            // Written in full and then moved, so a reader never sees half a report. The shared
            // counter names files 0001, 0002 and so on, in arrival order across all devices.
            File.Move(staged, Path.Combine(device, "in", $"{++_reports:D4}"));
        }

        private static string[] Written(string device) => Lines(Path.Combine(device, "written.txt"));

        public void Dispose()
        {
            if (_guardian != null)
            {
                // The guardian, its X server and its EasiCamera double share the session setsid made.
                Process.Start("kill", $"-TERM -- -{_guardian.Id}").WaitForExit();
                // Waits up to 5 s for the guardian itself to exit after the group signal.
                _guardian.WaitForExit(5000);
            }
            // An IOException while deleting is ignored, leaving the folder behind.
            try
            {
                Directory.Delete(_root, true);
            }
            catch (IOException)
            {
            }
        }

        [Fact]
        public void Start_RunsAndLogsUnderTheApplicationDataFolder()
        {
            Start();

            Assert.Contains("try to register hid", Log);
            Assert.False(_guardian.HasExited);
        }

        [Fact]
        public void Registration_RetriesWhileADeviceExistsButHasNotConnected()
        {
            // The device folder exists before Start but has no "in" folder, so it never sends a
            // report.
            Directory.CreateDirectory(Path.Combine(Devices, Sc03));
            Start();

            // A silent device never connects: nine passes, then the retries stop.
            Func<int> passes = () => Regex.Matches(Log, "try to register hid").Count;
            WaitFor(() => passes() == 9);
            // An extra 1.5 s shows that no tenth pass follows.
            Thread.Sleep(1500);
            Assert.Equal(9, passes());
            Assert.Contains("Register HID Device " + Path.Combine(Devices, Sc03), Log);
        }

        [Fact]
        public void CameraReports_OnlyKey3AndTheCoverRaiseEvents_AndAnyReportConnects()
        {
            // Runs the camera service in this process with no guardian. The folder variable is set
            // only for this process and cleared in finally.
            Directory.CreateDirectory(Devices);
            Environment.SetEnvironmentVariable(HidDevices.FolderVariable, Devices);
            var camera = new VelsatecCamService(0x1FF7, 0x0F6F);
            var events = new BlockingCollection<string>();
            camera.Key3Pressed += (sender, args) => events.Add("Key3");
            camera.CameraCoverOpened += (sender, args) => events.Add("opened");
            camera.CameraCoverClosed += (sender, args) => events.Add("closed");
            try
            {
                Assert.False(camera.IsHidDeviceExist);
                var device = Plug(Sc13);
                camera.RegisterHidDevice();
                Assert.True(camera.IsHidDeviceExist);
                // Registered but with no report read yet, so it has never connected.
                Assert.False(camera.IsHidEverConnected);

                // key1 and a report with a different first byte must raise nothing. The heartbeat
                // raises nothing but still counts as a connection.
                var key1 = new byte[] { 0xBB, 0xCC, 0x01, 0x01 };
                var foreign = new byte[] { 0xAA, 0xCC, 0x01, 0x03 };
                foreach (var report in new[] { Heartbeat, key1, foreign, Key3, CoverOpened, CoverClosed })
                {
                    Report(device, report);
                }
                // Each take waits up to 5 s and gives null on timeout, so a missing event shows up
                // as null in the compared array.
                var raised = Enumerable.Range(0, 3).Select(i => events.TryTake(out var name, 5000) ? name : null).ToArray();
                Assert.Equal(new[] { "Key3", "opened", "closed" }, raised);
                Assert.True(camera.IsHidEverConnected);
            }
            finally
            {
                camera.ReleaseHidDevice();
                Environment.SetEnvironmentVariable(HidDevices.FolderVariable, null);
            }
        }

        [Fact]
        public void Key3_StartsEasiCameraOnceWithinTheGate_AndFlashesTheTouchLeds()
        {
            Start();
            // The device arrives after the start: the arrival, 600 ms later, registers it. Its
            // second press is read right after the first, while the gate is closed.
            var camera = Plug(Sc03, Key3, Key3);
            // Waits until both reports are consumed, then 300 ms more, to give a wrongly accepted
            // second press time to show up as a call.
            WaitFor(() => Calls.Length == 1 && Directory.GetFiles(Path.Combine(camera, "in")).Length == 0);
            Thread.Sleep(300);
            Assert.Single(Calls);

            // The 500 ms gate reopens.
            Thread.Sleep(700);
            // A third press after the 1 s of sleeps falls outside the gate and has to launch
            // again.
            Report(camera, Key3);
            WaitFor(() => Calls.Length == 2);
            Assert.Equal(new[] { Started, Started }, Calls);
            WaitFor(() => Written(camera).Length == 2);
            // Each accepted press flashes once. The gated press doesn't flash.
            Assert.Equal(new[] { Flash, Flash }, Written(camera));
        }

        [Fact]
        public void Cover_OpeningStartsEasiCamera_ClosingAsksItToClose()
        {
            // EASICAMERA_DOUBLE_SECONDS is 10 for this test instead of 0.
            Start(doubleSeconds: 10);
            var camera = Plug(Sc13, CoverOpened);
            WaitFor(() => Calls.Length == 1);
            Report(camera, CoverClosed);

            WaitFor(() => Calls.Length == 2);
            // Closing the cover records "closed" instead of a second launch.
            Assert.Equal(new[] { Started, "closed" }, Calls);
        }

        [Fact]
        public void ProjectionKey_OnTheWirelessCameraLink_StartsEasiCamera()
        {
            Start();
            // Port 0 lets the OS pick a free port, which the discovery answer then carries as
            // com_port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                var answer = Encoding.Default.GetBytes($"{{\"v\":\"1\",\"c\":\"2\",\"ip\":\"127.0.0.1\",\"com_port\":{port}}}");
                var link = listener.AcceptTcpClientAsync();
                // The camera answers the discovery until the guardian connects.
                using (var udp = new UdpClient())
                {
                    // Each poll sends one datagram to the fixed discovery port and waits 200 ms
                    // for the guardian's TCP connect, repeating for up to 15 s.
                    WaitFor(() => udp.Send(answer, answer.Length, "127.0.0.1", 7877) > 0 && link.Wait(200));
                }
                var projection = new byte[] { 0xFE, 0x01, 0x01, 0x00, 0x00, 0x00, 0x01, 0x07, 0x01, 0x88, 0x99 };
                link.Result.GetStream().Write(projection, 0, projection.Length);

                WaitFor(() => Calls.Length == 1);
                Assert.Equal(new[] { Started }, Calls);
                link.Result.Close();
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void RemoteCalls_FromAnotherProcess_LightTheTouchLedsAndRestartEasiCamera()
        {
            Start();
            var camera = Plug(Sc03, Heartbeat);
            WaitFor(() => Log.Contains("Register HID Device"));
            // GetObject returns a proxy. Notify throws RemotingException until the guardian's
            // server is up, so the call is retried inside WaitFor.
            var guardian = RemotingGuardianServer.GetObject<RemotingNotifyGuardian>();

            WaitFor(() =>
            {
                try
                {
                    return guardian.Notify();
                }
                catch (RemotingException)
                {
                    return false;
                }
            });
            // The lit-LED line differs from the Flash line only in its last byte.
            WaitFor(() => Written(camera).Contains("AA BB CC 03 02 01 00 01"));
            guardian.RestartEasiCamera();
            WaitFor(() => Calls.Length == 1);
            // A restart calls the program with no arguments, which shows up as one empty line.
            Assert.Equal(new[] { string.Empty }, Calls);
        }

        [Fact]
        public void TcpLink_ClosedWhileConnecting_ReturnsFalse()
        {
            // A port with no listener. Close is called 500 ms into the attempt, and the task must
            // then finish within 5 s with false.
            var port = Network.HttpServer.FreePort();
            var link = new EasiCameraGuardian_WinForm.Communication.GuardianTcpCommunication();

            var attempt = link.TryStartTcpClientAsync("127.0.0.1", port);
            Thread.Sleep(500);
            link.Close();

            Assert.True(attempt.Wait(5000));
            Assert.False(attempt.Result);
        }
    }
}
