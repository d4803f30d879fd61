// Stand-in for the maker's Sytazo.IO.ImageOptimization: writes a smaller JPEG copy of an image.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Sytazo.IO
{
    public static class ImageOptimization
    {
        /// <summary>
        /// Scales the image down to fit <paramref name="maxWidth"/> x <paramref name="maxHeight"/>
        /// (keeping its aspect ratio when <paramref name="keepRatio"/> is set), saves it as a JPEG in
        /// <paramref name="folder"/> and returns the new file's path.
        /// </summary>
        public static string Optimization(this string sourcePath, string folder, int maxWidth = 4000, int maxHeight = 2900,
            bool keepRatio = true)
        {
            using (var source = Image.FromFile(sourcePath))
            {
                double scale = Math.Min(1d, Math.Min((double)maxWidth / source.Width, (double)maxHeight / source.Height));
                int width = keepRatio ? (int)(source.Width * scale) : Math.Min(maxWidth, source.Width);
                int height = keepRatio ? (int)(source.Height * scale) : Math.Min(maxHeight, source.Height);
                var target = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".jpg");
                using (var bitmap = new Bitmap(source, Math.Max(1, width), Math.Max(1, height)))
                {
                    Directory.CreateDirectory(folder);
                    bitmap.Save(target, ImageFormat.Jpeg);
                }

                return target;
            }
        }
    }
}
