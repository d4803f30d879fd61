/*
 * Saves, loads, converts and transforms images between WPF BitmapSource and GDI+ Bitmap.
 * SaveBitmapSource picks the format from the file extension: it encodes PNG directly, and for JPEG
 * it converts through BitmapFromSource first. Thumbnail names insert _thumb before the extension,
 * and GetTargetPathFromThumb reverses that. Thumbnails are written hidden, after any rotation that
 * ExifHelper applies. ImageRotateFlipType turns the rotation and horizontal mirror of
 * EC.BoardApi's current slide into a RotateFlipType, and SaveBitmapSourceAsJpg turns such a value
 * back into WPF transforms. Error handling differs per method: some throw on bad arguments, some
 * log and swallow, and ImageToBase64 returns null.
 */
using Sytazo.IO;
using Sytazo.Mathematics;
using Sytazo.Windows.Media.Imaging;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FileAccess = System.IO.FileAccess;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using RotateFlipType = System.Drawing.RotateFlipType;

namespace EasiCamera.Helpers
{
    /// <summary>
    /// 图片助手类
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// Extensions are lower-cased before they are compared with these fields, so .PNG and .JPG
        /// also match.
        /// </summary>
        private static readonly string pngFormat = ".png";

        private static readonly string jpgFormat = ".jpg";

        private static readonly string jpegFormat = ".jpeg";

        /// <summary>
        /// 保存图片文件
        /// </summary>
        /// <param name="image">源图数据</param>
        /// <param name="path">保存路径</param>
        public static void SaveBitmapSource(BitmapSource image, string path)
        {
            if (string.IsNullOrEmpty(path) || null == image)
            {
                return;
            }

            // An extension other than .png, .jpg or .jpeg, or no extension at all, fails both
            // checks below, and nothing is written.
            var ext = Path.GetExtension(path).ToLower(Thread.CurrentThread.CurrentCulture);

            if (ext.Equals(pngFormat))
            {
                SaveBitmapSourceAsPng(image, path);
            }

            if (ext.Equals(jpgFormat) || ext.Equals(jpegFormat))
            {
                // The JPEG path goes through a GDI+ Bitmap copy, which SaveBitmapAsJpg then
                // converts back with ToImageSource for encoding.
                SaveBitmapAsJpg(BitmapFromSource(image), path);
            }
        }

        /// <summary>
        /// 保存图片为png格式
        /// </summary>
        /// <param name="image">BitmapSource</param>
        /// <param name="path">图片保存的路径</param>
        public static void SaveBitmapSourceAsPng(this BitmapSource image, string path)
        {
            if (null == image)
            {
                throw new ArgumentNullException(nameof(image));
            }

            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException(nameof(path));
            }

            var extension = Path.GetExtension(path).ToLower(CultureInfo.InvariantCulture);
            // A path with no extension gets .png appended, and any other extension is rejected.
            // For example, photo becomes photo.png, while photo.jpg throws.
            if (!string.IsNullOrEmpty(extension) && extension != pngFormat)
            {
                throw new ArgumentException("path must have a extension of png");
            }

            if (string.IsNullOrEmpty(extension))
            {
                path += ".png";
            }
            try
            {
                // FileMode.Create overwrites an existing file of the same name.
                using (var stream = new FileStream(path, FileMode.Create))
                {
                    var encoder = new PngBitmapEncoder
                    {
                        Frames = { BitmapFrame.Create(image) },
                    };
                    encoder.Save(stream);
                }
            }
            catch (UnauthorizedAccessException)
            {
                throw new UnauthorizedAccessException();
            }
            catch (OutOfMemoryException)
            {
                throw new OutOfMemoryException();
            }
        }

        /// <summary>
        /// 保存WPF图片为jpg格式
        /// </summary>
        /// <param name="bitmapSource">Wpf格式的图片文件</param>
        /// <param name="type">进行旋转翻转</param>
        /// <param name="path">图片保存的路径</param>
        public static void SaveBitmapSourceAsJpg(this BitmapSource bitmapSource, RotateFlipType type, string path)
        {
            if (bitmapSource == null)
            {
                throw new ArgumentNullException(nameof(bitmapSource));
            }

            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException(nameof(path));
            }

            try
            {
                var transformGroup = new TransformGroup();
                // Each case adds a WPF rotation. The FlipX cases also add a horizontal mirror,
                // which TransformGroup applies after the rotation. Aliases such as RotateNoneFlipY
                // share a number with a listed case and take that branch. RotateNoneFlipNone and
                // out-of-range values use the identity transform.
                switch (type)
                {
                    case RotateFlipType.RotateNoneFlipX:
                        transformGroup.Children.Add(new ScaleTransform(-1, 1));
                        break;
                    case RotateFlipType.Rotate90FlipNone:
                        transformGroup.Children.Add(new RotateTransform(90));
                        break;
                    case RotateFlipType.Rotate90FlipX:
                        transformGroup.Children.Add(new RotateTransform(90));
                        transformGroup.Children.Add(new ScaleTransform(-1, 1));
                        break;
                    case RotateFlipType.Rotate180FlipNone:
                        transformGroup.Children.Add(new RotateTransform(180));
                        break;
                    case RotateFlipType.Rotate180FlipX:
                        transformGroup.Children.Add(new RotateTransform(180));
                        transformGroup.Children.Add(new ScaleTransform(-1, 1));
                        break;
                    case RotateFlipType.Rotate270FlipNone:
                        transformGroup.Children.Add(new RotateTransform(270));
                        break;
                    case RotateFlipType.Rotate270FlipX:
                        transformGroup.Children.Add(new RotateTransform(270));
                        transformGroup.Children.Add(new ScaleTransform(-1, 1));
                        break;
                    default:
                        transformGroup.Children.Add(Transform.Identity);
                        break;
                }

                if (string.IsNullOrEmpty(path))
                {
                    path += ".jpg";
                }

                // TransformedBitmap only accepts rotations in multiples of 90 degrees, which every
                // case above uses.
                var transform = new TransformedBitmap(bitmapSource, transformGroup);

                transform.SaveToFile(path, true);
            }
            catch (Exception ex)
            {
                // Any failure is logged and not rethrown, so the caller cannot tell whether the
                // file was written.
                Log.Warn(@"error saving bitmapsource as jpg: " + ex);
            }
        }

        /// <summary>
        /// ImageSource转换为BitmapSource并支持进行方向旋转
        /// </summary>
        /// <param name="imageSource"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static BitmapSource ImageSourceToBitmapSource(this ImageSource imageSource, int angle = 0)
        {
            // A BitmapSource is returned unchanged and the angle is ignored. Only other
            // ImageSource kinds are rendered and rotated.
            if (!(imageSource is BitmapSource bitmapSource))
            {
                var width = (int) imageSource.Width;
                var height = (int) imageSource.Height;

                var drawingVisual = new DrawingVisual();
                using (var dct = drawingVisual.RenderOpen())
                {
                    var dg = new DrawingGroup();
                    var group = new TransformGroup();
                    // The rotation pivots on the centre, computed with integer division: 1920x1080
                    // gives (960, 540).
                    group.Children.Add(new RotateTransform(angle, width / 2, height / 2));
                    if (angle == 90 || angle == 270)
                    {
                        // After a quarter turn about the centre, the content hangs off the new
                        // canvas. For 1920x1080 the rotated bounds span x from 420 to 1500 and y
                        // from -420 to 1500, so the shift of (-420, 420) moves them onto a
                        // 1080x1920 target.
                        group.Children.Add(new TranslateTransform(-(width - height) / 2, (width - height) / 2));
                    }

                    dg.Transform = group;
                    dg.Children.Add(new ImageDrawing(imageSource, new Rect(0, 0, width, height)));
                    dct.DrawDrawing(dg);
                }

                int tempWidth;
                int tempHeight;
                if (angle == 90 || angle == 270)
                {
                    tempWidth = height;
                    tempHeight = width;
                }
                else
                {
                    tempWidth = width;
                    tempHeight = height;
                }

                // Rendering at 96 DPI makes device-independent units equal pixels. An angle such
                // as 45 keeps the original size, so the rotated corners are clipped.
                var target = new RenderTargetBitmap(tempWidth, tempHeight, 96, 96, PixelFormats.Pbgra32);
                target.Render(drawingVisual);
                bitmapSource = BitmapFrame.Create(target);
            }

            return bitmapSource;
        }

        /// <summary>
        /// 保存图片为jpg格式
        /// </summary>
        /// <param name="bitmap">源图片文件</param>
        /// <param name="path">图片保存的路径</param>
        public static void SaveBitmapAsJpg(Bitmap bitmap, string path)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException(nameof(bitmap));
            }

            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException(nameof(path));
            }

            var extension = Path.GetExtension(path).ToLower(CultureInfo.InvariantCulture);
            // Same extension rule as the PNG method: no extension appends .jpg, .jpg or .jpeg is
            // kept, and anything else throws before any file is opened.
            if (!string.IsNullOrEmpty(extension) && extension != jpgFormat && extension != jpegFormat)
            {
                throw new ArgumentException("path must have a extension of jpg");
            }

            if (string.IsNullOrEmpty(extension))
            {
                path += ".jpg";
            }

            // Encoding errors are logged and swallowed, unlike the argument checks above, which
            // throw.
            try
            {
                using var stream = new FileStream(path, FileMode.Create);
                var encoder = new JpegBitmapEncoder
                {
                    Frames = { BitmapFrame.Create(bitmap.ToImageSource()) }
                };
                encoder.Save(stream);
            }
            catch (Exception e)
            {
                Log.Warn(@"[SaveBitmapImage]Error, throw exception.", e);
            }
        }

        /// <summary>
        /// 从BitmapSource 转换为Bitmap
        /// </summary>
        /// <param name="bitmapsource">图片流</param>
        /// <returns>返回Bitmap图片</returns>
        public static Bitmap BitmapFromSource(BitmapSource bitmapsource)
        {
            Bitmap bitmap;
            using (var outStream = new MemoryStream())
            {
                // The image goes through BMP in memory. GDI+ keeps the stream, so the Bitmap is
                // copied before the stream is disposed and the copy is returned.
                var enc = new BmpBitmapEncoder { Frames = { BitmapFrame.Create(bitmapsource) } };
                enc.Save(outStream);
                using (var temp = new Bitmap(outStream))
                {
                    bitmap = new Bitmap(temp);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// 从文件系统获取imagePath获取图片
        /// </summary>
        /// <param name="imagePath">图片路径</param>
        /// <returns>返回BitmapImage对象</returns>
        public static BitmapImage BitmapImageFromFile(string imagePath)
        {
            if (!File.Exists(imagePath))
            {
                throw new FileNotFoundException("找不到图片文件");
            }

            // FileShare.ReadWrite allows opening a file that another process still has open for
            // writing. OnLoad decodes all pixels during EndInit, so the image stays usable after
            // the stream is disposed.
            using (Stream stream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                return image;
            }
        }

        /// <summary>
        /// 删除原始图片和缓存图片
        /// </summary>
        /// <param name="imageInfo"></param>
        public static void DeleteImage(ImageModel imageInfo)
        {
            if (null == imageInfo)
            {
                throw new ArgumentNullException(nameof(imageInfo));
            }

            if (string.IsNullOrWhiteSpace(imageInfo.OriginalImagePath))
            {
                throw new ArgumentNullException(nameof(imageInfo.OriginalImagePath));
            }

            // If the original file is already gone, neither file is deleted, not even the
            // compressed one.
            if (File.Exists(imageInfo.OriginalImagePath))
            {
                try
                {
                    File.Delete(imageInfo.OriginalImagePath);
                    //逻辑上，如果压缩图片不存在会与原图文件名一样，无须再删除，所以不做存在性判断。
                    File.Delete(imageInfo.CompressImagePath);
                }
                catch (Exception ex)
                {
                    Log.Warn(string.Format("Image delete exception\r\n{0}", ex));
                }
            }
        }

        public static void CreateThumbnailCache(string thumbfile, string sourceFile)
        {
            // An empty thumbnail path or a missing source file makes this a silent no-op.
            if (!string.IsNullOrEmpty(thumbfile) && File.Exists(sourceFile))
            {
                try
                {
                    var source = new BitmapImage(new Uri(sourceFile));
                    if (source.Width > 0 && source.Height > 0)
                    {
                        // 获取原始图片的高宽比
                        var ratio = source.Width / source.Height;

                        // 按照比例计算新高宽, 200 = ReservedValues.ThumbWidth
                        const int newWidth = ReservedValues.ThumbWidth;
                        // The width is fixed at ThumbWidth and the height follows the aspect
                        // ratio: a 4000x3000 source gives a ratio of about 1.333 and a 200x150
                        // thumbnail. The int cast truncates any fraction.
                        var newHeight = newWidth / ratio;

                        CreateThumbPicture(sourceFile, thumbfile, newWidth, (int)newHeight);
                    }
                }
                catch (Exception ex)
                {
                    Log.Warn(@"CreateThumbnailCache Occur exception", ex);
                }
            }
        }

        public static void CreateThumbPicture(string sourcePath, string desPath, int width, int heigt)
        {
            //根据图片设置的方向,进行旋转
            var helper = new ExifHelper(sourcePath, Path.GetDirectoryName(desPath));
            var unturnedPath = sourcePath;
            sourcePath = helper.GetRotatedImage();
            helper.Dispose();

            var image = new BitmapImage();
            image.BeginInit();
            image.DecodePixelWidth = width;
            // The height is worked out from the unturned photo, so a turned one keeps its own aspect.
            if (sourcePath == unturnedPath)
                image.DecodePixelHeight = heigt;
            image.UriSource = new Uri(sourcePath, UriKind.RelativeOrAbsolute);
            image.EndInit();

            image.SaveToFile(desPath, true);
            //隐藏
            if (File.Exists(desPath))
            {
                // OR-ing keeps the file's existing attributes and adds Hidden.
                File.SetAttributes(desPath, File.GetAttributes(desPath) | FileAttributes.Hidden);
            }
        }

        public static string GetThumbName(string sourceName)
        {
            // For example, C:\a\b.jpg becomes C:\a\b_thumb.jpg, and a bare b.jpg becomes
            // b_thumb.jpg.
            var directory = Path.GetDirectoryName(sourceName);
            var outname = Path.GetFileNameWithoutExtension(sourceName);
            return !string.IsNullOrEmpty(directory) ? Path.Combine(directory, $"{outname}_thumb{Path.GetExtension(sourceName)}") : $"{outname}_thumb{Path.GetExtension(sourceName)}";
        }

        public static string GetTargetPathFromThumb(string thumbName)
        {
            var outName = thumbName;
            if (!string.IsNullOrEmpty(thumbName))
            {
                // The name is cut at the first _thumb and the extension is put back, so
                // b_thumb.jpg gives b.jpg. A name without _thumb, or one that starts with it (pos
                // 0), comes back unchanged.
                var pos = thumbName.IndexOf("_thumb", 0, StringComparison.InvariantCulture);
                if (pos > 0)
                {
                    outName = thumbName.Substring(0, pos) + Path.GetExtension(thumbName);
                }
            }
            return outName;
        }

        /// <summary>
        /// 获取图像的旋转类型
        /// </summary>
        public static RotateFlipType ImageRotateFlipType
        {
            get
            {
                var result = RotateFlipType.RotateNoneFlipNone;
                // If the current slide is not a TransformSlide, the result stays
                // RotateNoneFlipNone.
                if (EC.BoardApi.CurrentSlide is TransformSlide slide)
                {
                    // Only the first IScaleElement decides mirroring. With no such element the
                    // scale counts as 1, which means not mirrored.
                    var isPositiveXScale = Math.Sign(slide.Elements.OfType<IScaleElement>().FirstOrDefault()?.GetScaleX() ?? 1) > 0;
                    // C# % keeps the dividend's sign, so the angle lands in (-360, 360) and both
                    // 90 and -270 have to be matched; 450 becomes 90, while -90 stays -90. An
                    // angle not within 1e-05 of a multiple of 90 keeps the default.
                    var angle = slide.RotateAngle % 360;
                    if (Nearly.Equals(angle, 0, 1e-05))
                    {
                        result = isPositiveXScale ? RotateFlipType.RotateNoneFlipNone : RotateFlipType.RotateNoneFlipX;
                    }
                    else if (Nearly.Equals(angle, 90, 1e-05) || Nearly.Equals(angle, -270, 1e-05))
                    {
                        result = isPositiveXScale ? RotateFlipType.Rotate90FlipNone : RotateFlipType.Rotate90FlipX;
                    }
                    else if (Nearly.Equals(angle, -90, 1e-05) || Nearly.Equals(angle, 270, 1e-05))
                    {
                        result = isPositiveXScale ? RotateFlipType.Rotate270FlipNone : RotateFlipType.Rotate270FlipX;
                    }
                    else if (Nearly.Equals(angle, 180, 1e-05) || Nearly.Equals(angle, -180, 1e-05))
                    {
                        result = isPositiveXScale ? RotateFlipType.Rotate180FlipNone : RotateFlipType.Rotate180FlipX;
                    }
                }

                return result;
            }
        }

        public static string ImageToBase64(string imageFileName)
        {
            try
            {
                using Bitmap bmp = new Bitmap(imageFileName);
                // The image is re-encoded as JPEG whatever its source format, and then
                // base64-encoded.
                MemoryStream ms = new MemoryStream();
                bmp.Save(ms, ImageFormat.Jpeg);

                byte[] arr = new byte[ms.Length];

                ms.Position = 0;
                ms.Read(arr, 0, (int)ms.Length);
                ms.Close();

                return Convert.ToBase64String(arr);
            }
            catch (Exception)
            {
                // Any failure, a missing file included, yields null instead of an exception.
                return null;
            }
        }



    }
}
