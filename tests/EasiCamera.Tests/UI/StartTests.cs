using System.IO;
using System.Threading.Tasks;
using EasiCamera.Util;
using Xunit;

namespace EasiCamera.Tests.UI
{
    /// <summary>
    /// At start the screens join the cameras' Wi-Fi before wireless discovery runs; where that
    /// cannot be done (no netsh here) the join reports false instead of failing the start.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public async Task WifiJoin_WithoutNetsh_IsFalse()
        {
            Assert.False(await WlanUtil.CheckAndConnectWifi(WlanUtil.DefaultWifiName, Path.Combine(Path.GetTempPath(), "wifi.xml")));
        }
    }
}
