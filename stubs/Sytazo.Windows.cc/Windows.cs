// Stand-in for the maker's WPF helpers (Sytazo.Windows visual tree and DPI, Sytazo.Windows.Media.Snapshot,
// Sytazo.Windows.Threading dispatcher extension): only the members EasiCamera calls.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Sytazo.Windows
{
    /// <summary>
    /// A screen's DPI and its factor against 96.
    /// </summary>
    public class Dpi
    {
        public Dpi(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// The system DPI, as WPF reports it for the main window.
        /// </summary>
        public static Dpi System => Application.Current?.MainWindow?.GetSystemDpi() ?? new Dpi(96, 96);

        public double X { get; }

        public double Y { get; }

        public double FactorX => X / 96;

        public double FactorY => Y / 96;
    }

    public static class VisualExtensions
    {
        /// <summary>
        /// The nearest ancestor of the type in the visual tree, or null.
        /// </summary>
        public static T VisualAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            for (var parent = element == null ? null : VisualTreeHelper.GetParent(element); parent != null;
                parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is T found)
                {
                    return found;
                }
            }
            return null;
        }

        public static Dpi GetSystemDpi(this Visual visual)
        {
            var dpi = VisualTreeHelper.GetDpi(visual);
            return new Dpi(dpi.PixelsPerInchX, dpi.PixelsPerInchY);
        }
    }
}

namespace Sytazo.Windows.Media
{
    public static class Snapshot
    {
        /// <summary>
        /// The screen's pixels in the rectangle (device pixels).
        /// </summary>
        public static BitmapSource Take(double x, double y, double width, double height)
        {
            var bounds = new System.Drawing.Rectangle((int) x, (int) y, (int) width, (int) height);
            using (var bitmap = new System.Drawing.Bitmap(bounds.Width, bounds.Height))
            {
                using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    graphics.CopyFromScreen(bounds.Location, System.Drawing.Point.Empty, bounds.Size);
                }
                var stream = new System.IO.MemoryStream();
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }
    }
}

namespace Sytazo.Windows.Threading
{
    public static class DispatcherExtensions
    {
        public static DispatcherOperation BeginInvoke(this Dispatcher dispatcher, Action action) =>
            dispatcher.BeginInvoke(action);
    }
}
