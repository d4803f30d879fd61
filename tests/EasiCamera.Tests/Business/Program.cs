using System;
using System.IO;
using System.Runtime.Serialization;
using EasiCamera.Business;
using EasiCamera.Business.Services;
using Xunit;

namespace EasiCamera.Tests.Business
{
    /// <summary>
    /// The business tests share the EC services and the device folders, so they run one after
    /// another and apart from the other tests.
    /// </summary>
    [CollectionDefinition("Business", DisableParallelization = true)]
    public class BusinessCollection
    {
    }

    /// <summary>
    /// The services that BusineseModule and the start's extensions make, with the configuration
    /// and photo folders in a temp folder. The board, the image service and the module's commands
    /// take WPF types, which don't load under Mono, so they are left out; so is AppConfigService,
    /// which looks through 009's types (WPF ones among them) for the launch type: a configuration
    /// service over the same AppConfigData stands in for it.
    /// </summary>
    internal static class Program
    {
        private sealed class Configuration : IAppConfigService
        {
            public InstanceItem CurrentAppType { get; set; } = new DefaultInstance();

            public AppConfigData ConfigData { get; } = new AppConfigData();

            public event EventHandler<AppTypeChangedArgument> AppTypeChanged;
        }

        static Program()
        {
            var path = (AppPath)FormatterServices.GetUninitializedObject(typeof(AppPath));
            typeof(AppPath).GetProperty(nameof(AppPath.ConfigurationFolder)).SetValue(path, NewFolder());
            typeof(AppPath).GetProperty(nameof(AppPath.ParentPhotoesFolder)).SetValue(path, NewFolder());
            Set(nameof(EC.Path), path);
            Set(nameof(EC.AppConfig), new Configuration());
            Set(nameof(EC.ImageEnhanceService), new ImageEnhanceService());
            Set(nameof(EC.CameraApi), new CameraService());
            Set(nameof(EC.FtpService), new FtpService());
            Set(nameof(EC.WirelessCameraService), new WirelessCameraService());
            EC.CameraApi.DeviceViewModel = new GlobalDeviceViewModel();
        }

        /// <summary>
        /// Makes the services once; call it before using them.
        /// </summary>
        internal static void Start()
        {
        }

        internal static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        }

        private static void Set(string name, object value)
        {
            typeof(EC).GetProperty(name).SetValue(null, value);
        }
    }
}
