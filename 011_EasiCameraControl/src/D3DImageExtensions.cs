/*
 * Copies the frame a D3DImage shows into a frozen software bitmap. It draws the image into a
 * DrawingVisual at its pixel size and renders that visual at 96 DPI.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace EasiCamera.Control
{
    public static class D3DImageExtensions
    {
        /// <summary>
        /// A copy of the frame the image shows now, or null when it shows none.
        /// </summary>
        public static BitmapSource GetBitmapSource(this D3DImage image)
        {
            // A zero-sized image would give an empty RenderTargetBitmap, so it returns null.
            if (image == null || image.PixelWidth == 0 || image.PixelHeight == 0)
            {
                return null;
            }

            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                context.DrawImage(image, new Rect(0, 0, image.PixelWidth, image.PixelHeight));
            }
            var bitmap = new RenderTargetBitmap(image.PixelWidth, image.PixelHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            // Frozen so the copy can be used on other threads.
            bitmap.Freeze();
            return bitmap;
        }
    }
}
