using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization;
using EasiCamera.Business.Services;
using EasiCamera.Tests.Communication;
using Xunit;

namespace EasiCamera.Tests.Network
{
    /// <summary>
    /// 010's FtpService as BusineseModule creates it, downloading a wireless camera's photos from an
    /// FTP server played here on 127.0.0.1 (EASICAMERA_CAMERA_FTP_PORT points the camera's address
    /// at it). The camera's photos are under /VELSATEC/&lt;folder&gt;/, named yyMMdd????HHmmss.jpg.
    /// </summary>
    [Collection("Communication")]
    public class CameraPhotoDownloadTests : IDisposable
    {
        /// <summary>
        /// The stored file names carry this address with the colons removed: AABBCCDDEEFF.
        /// </summary>
        private const string Mac = "AA:BB:CC:DD:EE:FF";
        private readonly string _camera = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string _photos = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public CameraPhotoDownloadTests()
        {
            var viewModel = new Fake<IGlobalDeviceViewModel>(new Dictionary<string, object>
            {
                ["WirelessCameras"] = new ObservableCollection<WirelessCameraInfo> { new WirelessCameraInfo { Ip = "127.0.0.1", DisplayName = "SC08" } }
            });
            Ec.Set(nameof(EC.CameraApi), new Fake<IDeviceService>(new Dictionary<string, object> { ["DeviceViewModel"] = viewModel.Object }).Object);
            // The photo store: the program's AppPath with its photo folder here instead of a drive's root.
            var path = (AppPath)FormatterServices.GetUninitializedObject(typeof(AppPath));
            typeof(AppPath).GetProperty(nameof(AppPath.ParentPhotoesFolder)).SetValue(path, _photos);
            Ec.Set(nameof(EC.Path), path);
            Directory.CreateDirectory(_photos);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EASICAMERA_CAMERA_FTP_PORT", null);
            Directory.Delete(_camera, true);
            Directory.Delete(_photos, true);
        }

        private static string Photo(string folder, DateTime time, string content)
        {
            Directory.CreateDirectory(folder);
            // The six date digits, a literal 0001, then the time. A photo taken at 09:04:05 ends
            // in 0001090405.jpg.
            var file = Path.Combine(folder, time.ToString("yyMMdd") + "0001" + time.ToString("HHmmss") + ".jpg");
            File.WriteAllText(file, content);
            return file;
        }

        /// <summary>
        /// Runs one download round for the camera on 127.0.0.1: the camera's result and the upload
        /// state that the explorer shows at its end.
        /// </summary>
        private (FtpResult result, UploadState state) Download(FtpServer server)
        {
            // Set before the service is created. Dispose clears it.
            Environment.SetEnvironmentVariable("EASICAMERA_CAMERA_FTP_PORT", server.Port.ToString());
            var service = new FtpService();
            var added = new BlockingCollection<FtpUploadInfo>();
            var states = new BlockingCollection<UploadState>();
            var results = new Dictionary<string, FtpResult>();
            service.UploadTaskAdded += (sender, info) => added.Add(info);
            // Each ResultsChanged event replaces the whole dictionary, which is keyed by camera
            // IP.
            service.ResultsChanged += (sender, result) => results = result;
            service.UploadStateChanged += (sender, state) => states.Add(state);
            service.AddFtpTask("127.0.0.1", Mac);
            try
            {
                // The task event must arrive within 1 s, carrying the camera's display name and
                // the Uploading state.
                Assert.True(added.TryTake(out var task, 1000));
                Assert.Equal(("SC08", UploadState.Uploading), (task.CameraName, task.UploadState));
                // The first state is taken without a timeout. The final state then has 30 s to
                // arrive.
                Assert.Equal(UploadState.Uploading, states.Take());
                Assert.True(states.TryTake(out var state, 30000));
                return (results["127.0.0.1"], state);
            }
            finally
            {
                service.RemoveFtpTask("127.0.0.1");
            }
        }

        [Fact]
        public void NewPhotos_AreDownloadedIntoThePhotoStore_AndOldOnesLeaveTheCamera()
        {
            // Yesterday at 09:04:05 is recent. The old photo is 40 days earlier, beyond the 30-day
            // limit.
            var day = DateTime.Today.AddDays(-1).AddHours(9).AddMinutes(4).AddSeconds(5);
            var recent = Photo(Path.Combine(_camera, "VELSATEC", "0001"), day, "recent photo");
            var old = Photo(Path.Combine(_camera, "VELSATEC", "0002"), day.AddDays(-40), "old photo");
            using (var server = new FtpServer(_camera, "root", "<ftp-password>"))
            {
                Assert.Equal((FtpResult.Success, UploadState.UploadSuccess), Download(server));
            }
            // The store puts a yyyy-MM-dd folder around a file named MM-dd-HH-mm-ss, then the MAC,
            // e.g. ...-09-04-05_AABBCCDDEEFF.jpg.
            var store = Path.Combine(_photos, day.ToString("yyyy-MM-dd"), day.ToString("MM-dd") + "-09-04-05_AABBCCDDEEFF.jpg");
            Assert.Equal("recent photo", File.ReadAllText(store));
            // The stored file's last-write time equals the time in the photo's name.
            Assert.Equal(day, File.GetLastWriteTime(store));
            // The old photo is downloaded too, before it is deleted on the camera.
            Assert.True(File.Exists(Path.Combine(_photos, day.AddDays(-40).ToString("yyyy-MM-dd"), day.AddDays(-40).ToString("MM-dd") + "-09-04-05_AABBCCDDEEFF.jpg")));
            // Photos older than 30 days are deleted on the camera once they are here, and so is a folder they leave empty.
            Assert.True(File.Exists(recent));
            Assert.False(File.Exists(old));
            Assert.False(Directory.Exists(Path.GetDirectoryName(old)));
        }

        [Fact]
        public void ACameraThatRefusesTheLogin_ReportsFailed()
        {
            Photo(Path.Combine(_camera, "VELSATEC", "0001"), DateTime.Today, "photo");
            // A password the server doesn't accept gives WebError and UploadFailed, and the store
            // stays empty.
            using (var server = new FtpServer(_camera, "root", "another password"))
            {
                Assert.Equal((FtpResult.WebError, UploadState.UploadFailed), Download(server));
            }
            Assert.Empty(Directory.GetFileSystemEntries(_photos));
        }
        [Fact]
        public void APhotoAlreadyInTheStore_IsNotFetchedAgain()
        {
            var time = DateTime.Today.AddHours(15).AddMinutes(4).AddSeconds(5);
            var photo = Photo(Path.Combine(_camera, "VELSATEC", "0001"), time, "same size");
            var day = Directory.CreateDirectory(Path.Combine(_photos, time.ToString("yyyy-MM-dd"))).FullName;
            var store = Path.Combine(day, time.ToString("MM-dd") + "-15-04-05_AABBCCDDEEFF.jpg");
            // Both contents are nine characters, so only the size matches. The store copy keeping
            // its upper-case text shows nothing was fetched.
            File.WriteAllText(store, "SAME SIZE");
            using (var server = new FtpServer(_camera, "root", "<ftp-password>"))
            {
                Assert.Equal((FtpResult.Success, UploadState.UploadSuccess), Download(server));
            }
            Assert.Equal("SAME SIZE", File.ReadAllText(store));
            // Today's photo stays on the camera.
            Assert.True(File.Exists(photo));
        }

        [Fact]
        public void ARemovedCamerasFailure_DoesNotFailTheNextRound()
        {
            Photo(Path.Combine(_camera, "VELSATEC", "0001"), DateTime.Today, "photo");
            using (var server = new FtpServer(_camera, "root", "<ftp-password>"))
            {
                Environment.SetEnvironmentVariable("EASICAMERA_CAMERA_FTP_PORT", server.Port.ToString());
                // One service is kept for both rounds, and its UploadState property is polled.
                var service = new FtpService();
                // Nothing listens on 127.0.0.2, so that camera's round fails.
                service.AddFtpTask("127.0.0.2", Mac);
                Assert.True(System.Threading.SpinWait.SpinUntil(() => service.UploadState == UploadState.UploadFailed, 30000));
                service.RemoveFtpTask("127.0.0.2");

                // The same service, after the failed camera is removed, has to reach UploadSuccess
                // for the working one.
                service.AddFtpTask("127.0.0.1", Mac);
                try
                {
                    Assert.True(System.Threading.SpinWait.SpinUntil(() => service.UploadState == UploadState.UploadSuccess, 30000));
                }
                finally
                {
                    service.RemoveFtpTask("127.0.0.1");
                }
            }
        }
    }
}
