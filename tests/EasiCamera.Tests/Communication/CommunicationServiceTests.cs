using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using EasiCamera.Communication;
using EasiNote.Server.Protocol;
using Microsoft.Win32;
using Sytazo;
using Xunit;
using static EasiCamera.CommunicationModel;

namespace EasiCamera.Tests.Communication
{
    /// <summary>
    /// CommunicationService as the shell makes it: the camera message server on 55319 and the
    /// EasiNote link to 127.0.0.1:3123.
    /// </summary>
    [Collection("Communication")]
    public class CommunicationServiceTests
    {
        public CommunicationServiceTests()
        {
            // Each test runs with EC.Info set to a fake that answers ProductName and Version.
            Ec.Set(nameof(EC.Info), new Fake<IAppInfo>(new Dictionary<string, object> { ["ProductName"] = "EasiCamera", ["Version"] = "1.0.0.0" }).Object);
        }

        private static int RegisteredPort()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Velsatec\EasiCamera"))
            {
                // The value is cast to int, so it must be stored as a DWORD. If the key is
                // missing, key is null and GetValue throws.
                return (int)key.GetValue("ServerPort");
            }
        }

        [Fact]
        public void CameraServer_StartsOnItsPort_FallsBackToAFreePortWhenTaken_AndRecordsIt()
        {
            var first = new CommunicationService();
            try
            {
                Assert.Equal(55319, RegisteredPort());
                // 55319 is still held by the first service, so the second must record another
                // port, and a client has to be able to connect to that port.
                var second = new CommunicationService();
                try
                {
                    var port = RegisteredPort();
                    Assert.NotEqual(55319, port);
                    using (var client = new TcpClient())
                    {
                        client.Connect("127.0.0.1", port);
                    }
                }
                finally
                {
                    // Closed before the first service, in reverse order, so both ports are freed
                    // even when an assert fails.
                    second.CloseCameraServer();
                }
            }
            finally
            {
                first.CloseCameraServer();
            }
        }

        [Theory]
        [InlineData("2.1.0.32", "5.1.0.0", true, 1)]
        [InlineData("2.1.0.31", "0.0.0.0", true, 1)]
        [InlineData("2.1.0.32", "0.0.0.0", false, 0)]
        public void SendImageToEasinote_DeliversPicturesAndRaisesRunningStatus(string serverVersion, string noteVersion, bool running, int pictures)
        {
            var server = new EasiNoteServer(Version.Parse(serverVersion), Version.Parse(noteVersion));
            server.Start();
            var service = new CommunicationService();
            bool? isRunning = null;
            service.EasiNoteStatusNotify += (sender, args) => isRunning = args.IsRunning;
            var file = Path.GetTempFileName();
            try
            {
                // One real temp file and one path that does not exist. The result is still
                // Success, and only the real file should arrive.
                var result = service.SendImageToEasinote(new List<string> { file, file + ".missing" });

                Assert.Equal(SendDataResult.Success, result);
                // The status can arrive after the call returns, so the test waits up to five
                // seconds for it.
                Assert.True(SpinWait.SpinUntil(() => isRunning != null, 5000));
                Assert.Equal(running, isRunning);
                // A picture on its way has five seconds to arrive; where none is sent, half a second shows that none comes.
                SpinWait.SpinUntil(() => pictures > 0 && server.Pictures.Count == pictures, pictures > 0 ? 5000 : 500);
                // With pictures at 0 the wait condition is always false, so the 500 ms run out
                // before this check.
                Assert.Equal(pictures == 0 ? new string[0] : new[] { file }, server.Pictures);
            }
            finally
            {
                service.CloseCameraServer();
                server.Close();
                File.Delete(file);
            }
        }

        [Fact]
        public void SendImageToEasinote_WithNoFile_OrNoServerListening_SaysSo()
        {
            var service = new CommunicationService();
            var file = Path.GetTempFileName();
            try
            {
                Assert.Equal(SendDataResult.AllFilePathNotFound, service.SendImageToEasinote(new List<string> { file + ".missing" }));
                // The file exists but nothing listens on the EasiNote port, so the connection
                // fails.
                Assert.Equal(SendDataResult.ProgramServerConnectFail, service.SendImageToEasinote(new List<string> { file }));
            }
            finally
            {
                service.CloseCameraServer();
                File.Delete(file);
            }
        }
    }
}
