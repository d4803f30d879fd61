using System;
using System.Collections.Generic;
using EasiCamera.Business.Services;
using EasiCamera.Tests.Communication;
using Sytazo;
using Xunit;

namespace EasiCamera.Tests.Network
{
    /// <summary>
    /// 010's AutoUpdateService as 007's AutoUpdateExtension makes and checks it, asking an update
    /// server played here on 127.0.0.1 (EASICAMERA_UPDATE_URL); the About dialog reads the state it leaves.
    /// </summary>
    [Collection("Communication")]
    public class UpdateCheckTests : IDisposable
    {
        private readonly int _port = HttpServer.FreePort();
        private readonly HttpServer _server;
        /// <summary>
        /// xUnit makes a new test class instance per test, so this list holds only the progress of
        /// that test's Check.
        /// </summary>
        private readonly List<CheckingProgress> _progress = new List<CheckingProgress>();

        public UpdateCheckTests()
        {
            _server = new HttpServer(_port);
            Environment.SetEnvironmentVariable("EASICAMERA_UPDATE_URL", $"http://127.0.0.1:{_port}/api/v1/update");
            // The Version given here is the versionCode that the request carries.
            Ec.Set(nameof(EC.Info), new Fake<IAppInfo>(new Dictionary<string, object> { ["ProductName"] = "EasiCamera", ["Version"] = "1.0.0.0" }).Object);
            Ec.Set(nameof(EC.AutoUpdateService), new AutoUpdateService());
            EC.AutoUpdateService.Checking += (sender, e) => _progress.Add(e.Progress);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EASICAMERA_UPDATE_URL", null);
            _server.Dispose();
        }

        [Fact]
        public void Check_TheAnswersNewVersionIsTheUpdateTheAboutDialogShows()
        {
            _server.Answer = "{\"hasUpdate\":\"true\",\"targetVersionCode\":\"2.1.0\",\"updateDesc\":\"fixes\",\"fileSize\":1024,\"delta\":false,\"isForceUpdate\":false}";

            Assert.False(EC.AutoUpdateService.Check());

            // The deviceMac value is left unchecked; only the query up to it must match.
            Assert.StartsWith($"GET http://127.0.0.1:{_port}/api/v1/update?appKey=YOUR_IWB_APP_KEY&versionCode=1.0.0.0&platform=windows_app&deviceMac=", _server.Requests.Take());
            Assert.Equal(new Version(2, 1, 0), EC.AutoUpdateService.NewVersion);
            Assert.True(EC.AutoUpdateService.HasUpdate);
            // Found; no EasiUpdate service here to have the package ready.
            Assert.Equal(new[] { CheckingProgress.IsChecking, CheckingProgress.UpdateChecked, CheckingProgress.BadNetwrok }, _progress.ToArray());
            Assert.False(EC.AutoUpdateService.IsUpdateReady);
        }

        [Fact]
        public void Check_AServerErrorLeavesNoUpdate()
        {
            _server.Status = 500;
            _server.Answer = "{\"hasUpdate\":\"true\",\"targetVersionCode\":\"2.1.0\"}";

            EC.AutoUpdateService.Check();

            // With status 500 the body is not taken as an answer. NewVersion stays the empty
            // Version, and the progress goes from IsChecking straight to BadNetwrok.
            Assert.Equal(new Version(), EC.AutoUpdateService.NewVersion);
            Assert.False(EC.AutoUpdateService.HasUpdate);
            Assert.Equal(new[] { CheckingProgress.IsChecking, CheckingProgress.BadNetwrok }, _progress.ToArray());
        }
    }
}
