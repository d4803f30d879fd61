using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace EasiCamera.UI
{
    /// <summary>
    /// Dark masks that the tip adorners lay over the board; the tips are added on top.
    /// </summary>
    internal static class MaskCommondPanel
    {
        private static readonly Brush MaskBrush = new SolidColorBrush(Color.FromArgb(0x99, 0, 0, 0));

        /// <summary>
        /// A mask over the whole element.
        /// </summary>
        public static Grid CreateImageEnhancePanel(FrameworkElement adornedElement)
        {
            return new Grid { Background = MaskBrush };
        }

        /// <summary>
        /// A mask over the element with a clear window in the middle, the given parts of its width
        /// and height wide and high (0.4 and 0.9: 40% and 90%), where the paper is to lie.
        /// </summary>
        public static Grid CreateMaskPanel(FrameworkElement adornedElement, double widthRatio, double heightRatio)
        {
            var width = adornedElement.ActualWidth;
            var height = adornedElement.ActualHeight;
            var clear = new Rect(width * (1 - widthRatio) / 2, height * (1 - heightRatio) / 2, width * widthRatio, height * heightRatio);
            var grid = new Grid();
            grid.Children.Add(new Path
            {
                Fill = MaskBrush,
                Data = new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(new Rect(0, 0, width, height)), new RectangleGeometry(clear))
            });
            return grid;
        }
    }
}
