using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using EasiCamera.Communication;
using HidLibrary;
using Xunit;

namespace EasiCamera.Tests.Communication
{
    [Collection("Communication")]
    public class DiscoveryAndHidTests
    {
        [Fact]
        public void Discovery_SendsItsProbeToTheNamedAddress_PassesTheAnswerToTheCallback_AndDropsItsOwnProbe()
        {
            // The probe goes to this machine, not to the broadcast address.
            Environment.SetEnvironmentVariable("EASICAMERA_DISCOVERY_ADDRESS", "127.0.0.1");
            // Clears the camera service that another test may have set, so this test runs with no
            // device service.
            Ec.Set(nameof(EC.CameraApi), null);
            var found = new BlockingCollection<string>();
            // In a regular C# string, \\r\\n is a backslash followed by a letter, not CR LF, so
            // the probe holds those literal characters.
            const string probe = "v=1\\r\\nc=1\\r\\n";
            const string answer = "{\"v\":\"1\",\"c\":\"2\",\"ip\":\"127.0.0.1\",\"com_port\":8008}";
            // The camera listens on 7877 of that address; the discovery binds that port on any address.
            var camera = new UdpClient { ExclusiveAddressUse = false };
            // ReuseAddress must be set before Bind for the discovery's socket to share port 7877.
            camera.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            camera.Client.Bind(new IPEndPoint(IPAddress.Loopback, 7877));
            // Without a timeout, Receive would block forever if no probe came.
            camera.Client.ReceiveTimeout = 5000;
            // Creating the UdpCommunication starts discovery; each message it accepts goes to
            // found.Add.
            var discovery = new UdpCommunication(found.Add);
            try
            {
                // Receive overwrites prober with the sender's endpoint, and the answers are sent
                // back to it.
                var prober = new IPEndPoint(IPAddress.Any, 0);
                // Both sides encode with Encoding.Default, the system ANSI code page, so the text
                // comes back unchanged.
                Assert.Equal(probe, Encoding.Default.GetString(camera.Receive(ref prober)));
                // The camera stops listening, or it would hear its own answer. The prober's socket
                // shares the port for a moment, so the answer is sent until heard, each time from
                // another port, after an echo of the probe.
                camera.Close();
                string message = null;
                // Up to 50 rounds with 100 ms waits give the answer about 5 s to be heard.
                for (var i = 0; i < 50 && message == null; i++)
                {
                    using (var reply = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                    {
                        // The echoed probe goes out before the answer, yet the first message taken
                        // must equal the answer, so the probe must not reach the callback.
                        foreach (var text in new[] { probe, answer })
                        {
                            var data = Encoding.Default.GetBytes(text);
                            reply.Send(data, data.Length, prober);
                        }
                    }
                    found.TryTake(out message, 100);
                }
                Assert.Equal(answer, message);
            }
            finally
            {
                // Closing again covers the case where Receive threw before the earlier Close.
                camera.Close();
                // Releases the discovery sockets so that the next test can bind port 7877.
                discovery.DisposeClients();
                Environment.SetEnvironmentVariable("EASICAMERA_DISCOVERY_ADDRESS", null);
            }
        }

        [Fact]
        public async Task Hid_RegistersTheCameraByVidPid_WritesACommand_AndRaisesDataReport()
        {
            // A fresh GUID folder for each run keeps files from earlier runs out of the test.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // Two collections share the same vendor and product id, and the write must land in
            // col01 only.
            var col00 = Directory.CreateDirectory(Path.Combine(folder, "vid_1ff7&pid_0f16&col00")).FullName;
            var col01 = Directory.CreateDirectory(Path.Combine(folder, "vid_1ff7&pid_0f16&col01")).FullName;
            Environment.SetEnvironmentVariable(HidDevices.FolderVariable, folder);
            var reports = new BlockingCollection<byte[]>();
            // The handler is kept in a variable so the finally block can remove it from the static
            // event.
            EventHandler<HidReport> onReport = (sender, report) => reports.Add(report.Data);
            HidDeviceCommunication.DataReport += onReport;
            try
            {
                // Returns false because no folder carries product id 0F05.
                Assert.False(HidDeviceCommunication.RegisterHidDevice(0x1FF7, 0x0F05));
                Assert.True(HidDeviceCommunication.RegisterHidDevice(0x1FF7, 0x0F16));

                await HidDeviceCommunication.WriteCmdToHardware(0x1FF7, 0x0F16, new byte[] { 0xAA, 0xBB, 0xCC, 0x03 });
                // The written bytes appear as upper-case hex pairs separated by spaces.
                Assert.Equal("AA BB CC 03", File.ReadAllText(Path.Combine(col01, "written.txt")).Trim());
                Assert.False(File.Exists(Path.Combine(col00, "written.txt")));

                Directory.CreateDirectory(Path.Combine(col01, "in"));
                File.WriteAllBytes(Path.Combine(folder, "report"), new byte[] { 0xBB, 0xCC, 0x03, 0x01 });
                // The report is written elsewhere and then moved in, so it appears in the in
                // folder already whole.
                File.Move(Path.Combine(folder, "report"), Path.Combine(col01, "in", "1"));
                Assert.True(reports.TryTake(out var data, 5000));
                Assert.Equal(new byte[] { 0xBB, 0xCC, 0x03, 0x01 }, data);
            }
            finally
            {
                HidDeviceCommunication.DataReport -= onReport;
                // Releases the registration so that later tests start with no device registered.
                HidDeviceCommunication.ReleaseHidDevice(0x1FF7, 0x0F16);
                Environment.SetEnvironmentVariable(HidDevices.FolderVariable, null);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Discovery_PassesOnACameraWhoseAddressStartsWithAListedOne()
        {
            Environment.SetEnvironmentVariable("EASICAMERA_DISCOVERY_ADDRESS", "127.0.0.1");
            var viewModel = new Fake<IGlobalDeviceViewModel>(new Dictionary<string, object> { ["WirelessCameras"] = new ObservableCollection<WirelessCameraInfo> { new WirelessCameraInfo { Ip = "127.0.0.1" } } });
            Ec.Set(nameof(EC.CameraApi), new Fake<IDeviceService>(new Dictionary<string, object> { ["DeviceViewModel"] = viewModel.Object }).Object);
            var found = new BlockingCollection<string>();
            const string answer = "{\"v\":\"1\",\"c\":\"2\",\"ip\":\"127.0.0.10\",\"com_port\":8008}";
            var discovery = new UdpCommunication(found.Add);
            try
            {
                // The camera at 127.0.0.10 answers while the one at 127.0.0.1 is listed.
                string message = null;
                for (var i = 0; i < 50 && message == null; i++)
                {
                    using (var reply = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.10"), 0)))
                    {
                        var data = Encoding.Default.GetBytes(answer);
                        // The answer goes straight to port 7877, where discovery listens, with no
                        // probe first.
                        reply.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, 7877));
                    }
                    found.TryTake(out message, 100);
                }
                Assert.Equal(answer, message);
            }
            finally
            {
                discovery.DisposeClients();
                // Clears the camera service so that the listed camera does not carry over into
                // other tests.
                Ec.Set(nameof(EC.CameraApi), null);
                Environment.SetEnvironmentVariable("EASICAMERA_DISCOVERY_ADDRESS", null);
            }
        }
    }
}
