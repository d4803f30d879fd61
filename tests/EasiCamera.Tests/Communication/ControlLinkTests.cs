/*
 * Runs the TCP control link end to end against a local TcpListener that plays the camera, and
 * checks that an unconnected socket client refuses to send. The link is built on a background
 * thread that runs a WPF dispatcher, and its events are pushed into a blocking queue that the test
 * thread drains in order. The test swaps raw frames with the link over the accepted socket, then
 * asserts the bytes it receives, the events raised and the values written onto the shared camera
 * info and the fake image service. Services are put into the static EC properties first, so this
 * class shares global state with the other tests of the Communication collection, which xUnit runs
 * one at a time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using EasiCamera.Communication;
using EasiCamera.Helpers;
using Xunit;

namespace EasiCamera.Tests.Communication
{
    /// <summary>
    /// TcpCommunication as 010's wireless camera service uses it, against a camera played here on
    /// 127.0.0.1. Frames: FE 00 (to the camera) or FE 01, length, seq, type, args, CRC-16.
    /// </summary>
    [Collection("Communication")]
    public class ControlLinkTests
    {
        public ControlLinkTests()
        {
            MissingWpf.Declare();
        }

        /// <summary>
        /// Splits on single spaces and parses each pair as base 16, so "FE 00" gives { 0xFE, 0x00
        /// }.
        /// </summary>
        private static byte[] Hex(string text) => text.Split(' ').Select(x => Convert.ToByte(x, 16)).ToArray();

        /// <summary>
        /// Returns exactly count bytes or throws, so each frame assertion compares a whole frame.
        /// </summary>
        private static byte[] Read(NetworkStream stream, int count)
        {
            var data = new byte[count];
            // NetworkStream.Read may return fewer bytes than asked, so it keeps reading into the
            // unfilled tail until count is reached.
            for (var read = 0; read < count;)
            {
                var received = stream.Read(data, read, count - read);
                // A zero-byte read means the peer closed the socket, and looping on it would never
                // end.
                if (received == 0)
                {
                    throw new System.IO.IOException("The link closed the connection.");
                }
                read += received;
            }
            return data;
        }

        [Fact]
        public async Task ControlLink_SendsFrames_RaisesCameraEvents_AndReconnectsACameraThatStopsAnswering()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint
            // when the link connects.
            var camera = new TcpListener(IPAddress.Loopback, 0);
            camera.Start();
            var info = new WirelessCameraInfo { Ip = "127.0.0.1" };
            // The later assertions read CurrentResolution and BatteryInfo from this same info
            // object after the link handles the camera's mode frame.
            var viewModel = new Fake<IGlobalDeviceViewModel>(new Dictionary<string, object> { ["WirelessCameras"] = new ObservableCollection<WirelessCameraInfo> { info } });
            var images = new Fake<IImageService>();
            Ec.Set(nameof(EC.CameraApi), new Fake<IDeviceService>(new Dictionary<string, object> { ["DeviceViewModel"] = viewModel.Object }).Object);
            Ec.Set(nameof(EC.WirelessCameraService), new Fake<IWirelessCameraService>(new Dictionary<string, object> { ["CanProject"] = true }).Object);
            Ec.Set(nameof(EC.ImageApi), images.Object);
            // Events are added on the dispatcher thread and taken here with timeouts, so their
            // order is checked as well as their text.
            var events = new BlockingCollection<string>();
            // The link is made on a thread that runs a dispatcher, as on the program's UI thread.
            var made = new TaskCompletionSource<(TcpCommunication, Dispatcher)>();
            new Thread(() =>
            {
                var created = new TcpCommunication();
                created.Connected += (sender, ip) => events.Add("Connected " + ip);
                created.StartProjection += (sender, ip) => events.Add("StartProjection " + ip);
                created.ModeChanged += (sender, e) => events.Add("ModeChanged " + e.mode);
                // The result must be set before Dispatcher.Run, because Run blocks this thread
                // until InvokeShutdown in the finally block.
                made.SetResult((created, Dispatcher.CurrentDispatcher));
                Dispatcher.Run();
            }) { IsBackground = true }.Start();
            var (link, dispatcher) = await made.Task;
            try
            {
                Assert.True(await Task.Run(() => link.TryStartTcpClientAsync("127.0.0.1", ((IPEndPoint)camera.LocalEndpoint).Port)));
                // A connect the link waited on longer than 800 ms (a busy machine) it closed and made
                // again: the camera takes the last connection, the one the link keeps.
                var accepted = camera.AcceptTcpClient();
                // Each pending connection except the newest is closed, so the stream the test uses
                // is the one the link kept.
                while (camera.Pending())
                {
                    accepted.Close();
                    accepted = camera.AcceptTcpClient();
                }
                using (var first = accepted)
                {
                    var stream = first.GetStream();
                    // With a read timeout, a frame the link never sends makes Read throw instead
                    // of hanging the test.
                    stream.ReadTimeout = 10000;
                    Assert.True(events.TryTake(out var connected, 5000));
                    Assert.Equal("Connected 127.0.0.1", connected);

                    // A frame with no argument bytes is 10 bytes long and one with a single
                    // argument is 11, which sets the counts read here and below.
                    Assert.Equal(Hex("FE 00 00 00 00 00 00 00 00 00"), Read(stream, 10));
                    link.TrySendData(WirelessTcpCmds.SetResolutionCmd, WirelessTcpCmds.Resolution4KArgs);
                    Assert.Equal(Hex("FE 00 01 00 00 00 01 01 01 58 CD"), Read(stream, 11));

                    // Frames from the camera start FE 01; each write is followed by a wait for its
                    // effect, so the next frame is not sent before the last one is handled.
                    stream.Write(Hex("FE 01 01 00 00 00 01 07 01 88 99"), 0, 11);
                    Assert.True(events.TryTake(out var projection, 5000));
                    Assert.Equal("StartProjection 127.0.0.1", projection);
                    stream.Write(Hex("FE 01 00 00 00 00 02 0C DC F9"), 0, 10);
                    // No event is raised for the capture, so the test polls the fake's recorded
                    // calls for CaptureImage.
                    Assert.True(SpinWait.SpinUntil(() => images.Calls.Contains("CaptureImage"), 5000));
                    stream.Write(Hex("FE 01 08 00 00 00 03 0A 01 01 00 04 00 03 04 01 CD D5"), 0, 18);
                    Assert.True(events.TryTake(out var mode, 5000));
                    Assert.Equal("ModeChanged " + CameraMode.Photo, mode);
                    Assert.Equal(ReservedValues.FourKResolution, info.CurrentResolution);
                    Assert.Equal(80, info.BatteryInfo);

                    // The camera answers heartbeats past the first check (3.5 s), and the link stays.
                    for (var i = 0; i < 3; i++)
                    {
                        // Byte 7 of a frame carries the message type; only the first two
                        // heartbeats are answered, so the third one goes unanswered.
                        Assert.Equal((byte)MessageType.HeartBeat, Read(stream, 10)[7]);
                        if (i < 2)
                        {
                            stream.Write(Hex("FE 01 00 00 00 00 00 00 00 00"), 0, 10);
                        }
                    }
                    // While the heartbeats are answered, no new connection is waiting at the
                    // camera.
                    Assert.False(camera.Pending());
                    // Then it stops answering: the link drops it, finds that the machine answers a
                    // ping, and connects again.
                    var second = camera.AcceptTcpClientAsync();
                    // WhenAny returns whichever task finishes first, so Same passes only if the
                    // reconnect came within 10 s.
                    Assert.Same(second, await Task.WhenAny(second, Task.Delay(10000)));
                    (await second).Close();
                    Assert.True(events.TryTake(out var reconnected, 5000));
                    Assert.Equal("Connected 127.0.0.1", reconnected);
                }
            }
            finally
            {
                // The link is closed before the dispatcher stops and the listener stops, so no
                // reconnect is left pending against a closed port.
                link.Close(true);
                dispatcher.InvokeShutdown();
                camera.Stop();
            }
        }

        [Fact]
        public void TrySendDataSync_OnUnconnectedClient_ReturnsFalse()
        {
            // A TcpSocketClient that never connected returns false for a send.
            Assert.False(new TcpSocketClient().TrySendDataSync(new byte[] { 0xFE }));
        }
    }
}
