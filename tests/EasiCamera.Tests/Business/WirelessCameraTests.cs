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
        /// <summary>
        /// The first count bytes sent on the connection, or null when it closes before.
        /// </summary>
        private static byte[] Receive(TcpClient connection, int count)
        {
            connection.ReceiveTimeout = 5000;
            var received = new byte[count];
            for (int read = 0, last = -1; read < count; read += last)
            {
                last = connection.GetStream().Read(received, read, count - read);
                if (last == 0)
                {
                    return null;
                }
            }
            return received;
        }

        [Fact]
        public void ConnectedCamera_GetsTheTimeAndIsAskedItsState()
        {
            Program.Start();
            var camera = new TcpListener(IPAddress.Loopback, 0);
            camera.Start();
            var port = ((IPEndPoint)camera.LocalEndpoint).Port;

            EC.WirelessCameraService.AddTcpCommunication("127.0.0.1", port).Wait();
            byte[] received = null;
            for (var attempt = 0; attempt < 10 && received == null; attempt++)
            {
                // A connection the program drops before its frames arrive is left for its next one.
                var accepted = camera.AcceptTcpClientAsync();
                Assert.True(accepted.Wait(5000));
                using (var connection = accepted.Result)
                {
                    received = Receive(connection, 33);
                    if (received != null)
                    {
                        Assert.True(EC.WirelessCameraService.TrySendCommand("127.0.0.1", WirelessTcpCmds.GetDvStateCmd));
                    }
                }
            }

            var time = received.Take(15).ToArray();
            Assert.Equal(new byte[] { 0xFE, 0x00, 0x05, 0x00, 0x00, 0x00 }, time.Take(6));
            Assert.Equal(WirelessTcpCmds.VerifyTimeCmd[4], time[7]);
            Assert.InRange(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - BitConverter.ToUInt32(time, 8), 0, 5);
            Assert.Equal((sbyte)DateTimeOffset.Now.Offset.Hours, (sbyte)time[12]);
            Assert.Equal(WirelessTcpCmds.GetDvStateCmd[4], received[15 + 7]);
            Assert.False(EC.WirelessCameraService.TrySendCommand("127.0.0.2", WirelessTcpCmds.GetDvStateCmd));
            EC.WirelessCameraService.DeleteTcpCommunication("127.0.0.1");
            camera.Stop();
        }

        [Fact]
        public void CameraName_CanBeChanged()
        {
            Program.Start();
            NameObtainer.AddOrModifyMacName("AA:BB:CC:DD:EE:01", "Old");
            NameObtainer.AddOrModifyMacName("AA:BB:CC:DD:EE:01", "New");

            Assert.Equal("New", NameObtainer.MacNamePairs["AABBCCDDEE01"]);
        }
    }
}
