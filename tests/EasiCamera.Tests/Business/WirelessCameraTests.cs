using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using EasiCamera.Communication;
using Xunit;

namespace EasiCamera.Tests.Business
{
    /// <summary>
    /// A wireless camera is controlled over TCP: on connecting, the program sends it the time
    /// check (Unix seconds, little-endian, then the UTC offset in hours) and asks its state.
    /// Frames are FE 00, a 4-byte argument length, a sequence byte, the type, the arguments and a
    /// CRC.
    /// </summary>
    [Collection("Business")]
    public class WirelessCameraTests
    {
        [Fact]
        public void ConnectedCamera_GetsTheTimeAndIsAskedItsState()
        {
            Program.Start();
            var camera = new TcpListener(IPAddress.Loopback, 0);
            camera.Start();
            var port = ((IPEndPoint)camera.LocalEndpoint).Port;

            EC.WirelessCameraService.AddTcpCommunication("127.0.0.1", port).Wait();
            using (var connection = camera.AcceptTcpClient())
            {
                connection.ReceiveTimeout = 5000;
                var stream = connection.GetStream();
                var received = new byte[33];
                for (var read = 0; read < received.Length;)
                {
                    read += stream.Read(received, read, received.Length - read);
                }

                var time = received.Take(15).ToArray();
                Assert.Equal(new byte[] { 0xFE, 0x00, 0x05, 0x00, 0x00, 0x00 }, time.Take(6));
                Assert.Equal(WirelessTcpCmds.VerifyTimeCmd[4], time[7]);
                Assert.InRange(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - BitConverter.ToUInt32(time, 8), 0, 5);
                Assert.Equal((sbyte)DateTimeOffset.Now.Offset.Hours, (sbyte)time[12]);
                Assert.Equal(WirelessTcpCmds.GetDvStateCmd[4], received[15 + 7]);
                Assert.True(EC.WirelessCameraService.TrySendCommand("127.0.0.1", WirelessTcpCmds.GetDvStateCmd));
            }

            Assert.False(EC.WirelessCameraService.TrySendCommand("127.0.0.2", WirelessTcpCmds.GetDvStateCmd));
            EC.WirelessCameraService.DeleteTcpCommunication("127.0.0.1");
            camera.Stop();
        }
    }
}
