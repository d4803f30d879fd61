// Stand-in for the maker's Lychee share client (Sytazo.WebService.Lychee), which uploads pictures and
// answers a link to a QR code of their album. The share server is not here, so this is its small
// replacement on this machine: an album is a new folder under $TMPDIR/Sytazo/Lychee holding copies of
// the pictures and album.json (author, title, scale); the QR code of the album's file URI is a PNG beside it.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using ZXing;

namespace Sytazo.WebService
{
    public class PublicInfo
    {
        public string Author { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Width over height of the pictures.
        /// </summary>
        public double Scale { get; set; }
    }
}

namespace Sytazo.WebService.Lychee
{
    public class LycheeService
    {
        private static readonly string AlbumsFolder = Path.Combine(Path.GetTempPath(), "Sytazo", "Lychee");

        public LycheeService(string host, string appId, string key)
        {
        }

        /// <summary>
        /// Copies the pictures into a new album and writes a QR code of the album's address;
        /// <paramref name="url"/> is the QR code PNG's file URI. A cancelled token or a picture that
        /// can't be read gives false, with an empty <paramref name="url"/> and no album.
        /// </summary>
        public bool Publish(IList<string> files, PublicInfo info, CancellationToken cancellationToken, out string url)
        {
            url = string.Empty;
            var album = Path.Combine(AlbumsFolder, Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(album);
                foreach (var file in files)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    File.Copy(file, Path.Combine(album, Path.GetFileName(file)));
                }
                cancellationToken.ThrowIfCancellationRequested();
                File.WriteAllText(Path.Combine(album, "album.json"), JsonConvert.SerializeObject(info));
                var writer = new BarcodeWriter { Format = BarcodeFormat.QR_CODE };
                writer.Options.Width = writer.Options.Height = 300;
                using (var qrCode = writer.Write(new Uri(album + Path.DirectorySeparatorChar).AbsoluteUri))
                {
                    qrCode.Save(album + ".png", ImageFormat.Png);
                }
                url = new Uri(album + ".png").AbsoluteUri;
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is OperationCanceledException)
            {
                if (Directory.Exists(album))
                {
                    Directory.Delete(album, true);
                }
                return false;
            }
        }
    }
}
