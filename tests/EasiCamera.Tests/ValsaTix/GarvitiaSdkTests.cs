using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Sytazo.RemoteObject;
using Xunit;

namespace EasiCamera.Tests.ValsaTix
{
    /// <summary>
    /// 001's GarvitiaSdk in its host process, started by RemoteProcessManager, on the native stand-in.
    /// </summary>
    public class GarvitiaSdkTests : IDisposable
    {
        private static readonly RemoteProcessManager Manager = Connect();

        private static RemoteProcessManager Connect()
        {
            var manager = new RemoteProcessManager(typeof(global::ValsaTix.GarvitiaSdk).Assembly);
            manager.Connect().Wait(TimeSpan.FromSeconds(30));
            return manager;
        }

        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private static global::ValsaTix.GarvitiaSdk Sdk => Manager.GetObject<global::ValsaTix.GarvitiaSdk>();

        private string MakeImage(int width, int height)
        {
            var path = Path.Combine(_folder, "input.jpg");
            using (var bitmap = new Bitmap(width, height))
            {
                bitmap.Save(path, ImageFormat.Jpeg);
            }
            return path;
        }

        [Fact]
        public void DetectPaper_ReportsCornersOfTheImage()
        {
            var info = Sdk.DetectPaper(MakeImage(40, 30), null);

            Assert.Equal(0, info.ReturnCode);
            Assert.Equal(new[] { 0, 0, 40, 0, 40, 30, 0, 30 }, info.Result);
        }

        [Fact]
        public void EnhancePaper_WritesTheOutputImage()
        {
            var input = MakeImage(20, 10);
            var output = input + ".paper.jpg";

            Assert.Equal(0, Sdk.EnhancePaper(input, new[] { 0, 0, 20, 0, 20, 10, 0, 10 }, output));
            Assert.Equal(File.ReadAllBytes(input), File.ReadAllBytes(output));
        }

        [Fact]
        public void EnhancePhoto_WritesTheOutputImage()
        {
            var input = MakeImage(20, 10);
            var output = input + ".photo.jpg";

            Assert.Equal(0, Sdk.EnhancePhoto(input, null, output));
            Assert.Equal(File.ReadAllBytes(input), File.ReadAllBytes(output));
        }

        [Fact]
        public void DetectPaper_MissingFile_ReturnsPathError()
        {
            var info = Sdk.DetectPaper(Path.Combine(_folder, "missing.jpg"), null);

            Assert.Equal(-1, info.ReturnCode);
        }
    }
}
