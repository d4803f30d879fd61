using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace EasiCamera.Util
{
    public static class VisualHelper
    {
        /// <summary>
        /// The first descendant of type <typeparamref name="T"/> in the visual tree, depth first, or
        /// null.
        /// </summary>
        public static T FindVisualDescendant<T>(this DependencyObject element) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var found = child as T ?? child.FindVisualDescendant<T>();
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Saves what the element shows now as a PNG file; false when that fails.
        /// </summary>
        public static bool VisualElementPngSnapshot(FrameworkElement element, string path)
        {
            try
            {
                var bitmap = new RenderTargetBitmap((int)element.ActualWidth, (int)element.ActualHeight, 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(element);
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                using (var stream = File.Create(path))
                {
                    encoder.Save(stream);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
