using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using EasiCamera.Business;
using EasiCamera.Tests.Communication;
using Xunit;
using ZXing;

namespace EasiCamera.Tests.Business
{
    /// <summary>
    /// The QR share as its dialog runs it: ShareService publishes the selected pictures and the
    /// dialog downloads the QR code from the link it answers.
    /// </summary>
    // Apart from the other tests, as the business tests run: Mono aborts when two threads resolve
    // MissingWpf's types at once, and when RemotingTests unloads a domain after they were declared.
    [Collection("Business")]
    public class ShareTests
    {
        private readonly string _folder = Program.NewFolder();

        [Fact]
        public void Publish_LinksAQrCodeOfAnAlbumHoldingThePictures_AndNothingForNoPictures()
        {
            // ShareService reads the first picture's size through WPF's BitmapImage, which Mono lacks.
            MissingWpf.Declare();
            var pictures = new[] { "first.png", "second.png" }.Select(x => Path.Combine(_folder, x)).ToList();
            foreach (var picture in pictures)
            {
                using (var bitmap = new Bitmap(16, 9))
                {
                    bitmap.Save(picture);
                }
            }
            var share = new ShareService();

            Assert.True(share.Publish(pictures, CancellationToken.None, out var url));
            var qrCode = Path.Combine(_folder, "qr.png");
            using (var client = new WebClient())
            {
                client.DownloadFile(url, qrCode);
            }
            string album;
            using (var bitmap = new Bitmap(qrCode))
            {
                album = new BarcodeReader().Decode(bitmap).Text;
            }
            Assert.Equal(new[] { "first.png", "second.png" },
                Directory.GetFiles(new Uri(album).LocalPath, "*.png").Select(Path.GetFileName).OrderBy(x => x));

            Assert.False(share.Publish(new List<string>(), CancellationToken.None, out url));
            Assert.Empty(url);
        }
    }
}
