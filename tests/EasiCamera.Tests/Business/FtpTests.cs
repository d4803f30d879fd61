using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using EasiCamera.Business.Services;
using Xunit;

namespace EasiCamera.Tests.Business
{
    /// <summary>
    /// Photos on a wireless camera's FTP server (/VELSATEC/&lt;folder&gt;/yyMMdd????HHmmss.ext) are
    /// fetched into per-day folders named from the time in the file name.
    /// </summary>
    [Collection("Business")]
    public class FtpTests
    {
        private static string Remote(string root, string path, string content)
        {
            var file = Path.Combine(root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
            return file;
        }

        [Fact]
        public void CameraPhotos_AreDownloadedByTheFtpTask()
        {
            Program.Start();
            var root = Program.NewFolder();
            var morning = Remote(root, "VELSATEC/a/230503abcd030405.jpg", "morning");
            var afternoon = Remote(root, "VELSATEC/a/230503abcd150405.jpg", "afternoon");
            Remote(root, "VELSATEC/b/230503abcd150405", "x");
            var results = new List<Dictionary<string, FtpResult>>();
            EC.FtpService.ResultsChanged += (sender, e) => results.Add(e);
            string address;

            using (var server = new FtpServer(root))
            {
                address = server.Address;
                EC.FtpService.AddFtpTask(address, "AA:BB:CC:DD:EE:FF");
                for (var i = 0; i < 100 && results.Count == 0; i++)
                {
                    Thread.Sleep(100);
                }
                EC.FtpService.RemoveFtpTask(address);
            }

            Assert.Equal(FtpResult.Succeed, results[0][address]);
            var day = Path.Combine(EC.Path.ParentPhotoesFolder, "2023-05-03");
            Assert.Equal("morning", File.ReadAllText(Path.Combine(day, "05-03-03-04-05_AABBCCDDEEFF.jpg")));
            Assert.Equal("afternoon", File.ReadAllText(Path.Combine(day, "05-03-15-04-05_AABBCCDDEEFF.jpg")));
            Assert.Equal(new DateTime(2023, 5, 3, 15, 4, 5), File.GetLastWriteTime(Path.Combine(day, "05-03-15-04-05_AABBCCDDEEFF.jpg")));
            // Photos older than 30 days leave the camera, and so does their emptied folder.
            Assert.False(File.Exists(morning) || File.Exists(afternoon));
            Assert.False(Directory.Exists(Path.GetDirectoryName(morning)));
            Assert.True(Directory.Exists(Path.Combine(root, "VELSATEC/b")));
        }

        [Fact]
        public void APhotoAlreadyHere_IsNotFetchedAgain()
        {
            Program.Start();
            var root = Program.NewFolder();
            Remote(root, "VELSATEC/a/301231abcd235959.png", "same size");
            var day = Directory.CreateDirectory(Path.Combine(EC.Path.ParentPhotoesFolder, "2030-12-31")).FullName;
            File.WriteAllText(Path.Combine(day, "12-31-23-59-59_AABB.png"), "SAME SIZE");

            using (var server = new FtpServer(root))
            {
                Assert.Equal(FtpResult.Succeed, FtpHelper.HandleWirelessCameraFilesAsync(server.Address, "AA:BB").Result);
            }

            Assert.Equal("SAME SIZE", File.ReadAllText(Path.Combine(day, "12-31-23-59-59_AABB.png")));
            Assert.True(File.Exists(Path.Combine(root, "VELSATEC/a/301231abcd235959.png")));
        }

        [Fact]
        public void NoServer_IsAFailure()
        {
            Program.Start();
            string address;
            using (var server = new FtpServer(Program.NewFolder()))
            {
                address = server.Address;
            }

            Assert.Equal(FtpResult.Failed, FtpHelper.HandleWirelessCameraFilesAsync(address, "AA:BB").Result);
        }
    }
}
