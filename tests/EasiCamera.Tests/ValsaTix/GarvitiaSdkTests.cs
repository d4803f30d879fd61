/*
 * Runs paper detection and image enhancement through the helper, against a host process that the
 * static constructor starts once for the whole class. Each test builds a blank JPEG of a chosen
 * size in its own temporary folder. Detection reports the image corners, enhancement writes output
 * byte-identical to its input, and a missing file gives -1 from the raw call and null from the
 * helper.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;
using Point = System.Windows.Point;

namespace EasiCamera.Tests.ValsaTix
{
    /// <summary>
    /// 009's ImageEnhanceHelper and GarvitiaSdk client, answered by 001's GarvitiaSdk in the host process
    /// that InitGarvitiaSdk starts, on the native stand-in.
    /// </summary>
    public class GarvitiaSdkTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        static GarvitiaSdkTests()
        {
            // Blocks for up to 30 seconds so the host is running before the first test calls it.
            GarvitiaSdk.InitGarvitiaSdk().Wait(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// xUnit calls this after each test, and the recursive delete removes the input and output
        /// images too.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string MakeImage(int width, int height)
        {
            // A fixed name is enough because each test makes one image in its own folder.
            var path = Path.Combine(_folder, "input.jpg");
            using (var bitmap = new Bitmap(width, height))
            {
                bitmap.Save(path, ImageFormat.Jpeg);
            }
            return path;
        }

        [Fact]
        public void PaperDetect_ReportsCornersOfTheImage()
        {
            var points = ImageEnhanceHelper.PaperDetect(MakeImage(40, 30));

            // The corners run clockwise from the top-left and reach the image's width and height.
            Assert.Equal(new[] { new Point(0, 0), new Point(40, 0), new Point(40, 30), new Point(0, 30) }, points);
        }

        [Fact]
        public void ImageEnhance_PrintPaper_WritesTheOutputImage()
        {
            var input = MakeImage(20, 10);
            var output = Path.Combine(_folder, "paper.jpg");
            var points = new[] { new Point(0, 0), new Point(20, 0), new Point(20, 10), new Point(0, 10) };

            Assert.Equal(EnhanceResult.Success, ImageEnhanceHelper.ImageEnhance(input, output, points, EnhanceType.PrintPaper));
            Assert.Equal(File.ReadAllBytes(input), File.ReadAllBytes(output));
        }

        [Fact]
        public void ImageEnhance_ColorPhoto_WritesTheOutputImage()
        {
            var input = MakeImage(20, 10);
            var output = Path.Combine(_folder, "photo.jpg");

            // ColorPhoto takes no corner points, so null is passed.
            Assert.Equal(EnhanceResult.Success, ImageEnhanceHelper.ImageEnhance(input, output, null, EnhanceType.ColorPhoto));
            Assert.Equal(File.ReadAllBytes(input), File.ReadAllBytes(output));
        }

        [Fact]
        public void DetectPaper_MissingFile_ReturnsPathError()
        {
            var missing = Path.Combine(_folder, "missing.jpg");

            Assert.Equal(-1, GarvitiaSdk.DetectPaper(missing, null, out _));
            Assert.Null(ImageEnhanceHelper.PaperDetect(missing));
        }
    }
}
