using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace EasiCamera.UI
{
    /// <summary>
    /// Side of the tip on which its triangle points at the element it belongs to.
    /// </summary>
    public enum TriangleDirction
    {
        Bottom,
        Right
    }

    /// <summary>
    /// A short text tip with a triangle pointing at its element, shown in a content popup.
    /// </summary>
    public class TriangleToolTips : DockPanel
    {
        public TriangleToolTips(string text)
            : this(text, TriangleDirction.Bottom)
        {
        }

        public TriangleToolTips(string text, TriangleDirction direction)
        {
            var triangle = new Path
            {
                Data = Geometry.Parse(direction == TriangleDirction.Right ? "M0,0 L8,8 L0,16 Z" : "M0,0 L16,0 L8,8 Z"),
                Fill = Brushes.White,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            SetDock(triangle, direction == TriangleDirction.Right ? Dock.Right : Dock.Bottom);
            Children.Add(triangle);
            Children.Add(new Border
            {
                Background = Brushes.White,
                CornerRadius = new CornerRadius(4),
                Padding = new Thickness(12, 8, 12, 8),
                Child = new TextBlock { Text = text }
            });
        }
    }
}
