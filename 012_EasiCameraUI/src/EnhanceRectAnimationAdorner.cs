/*
 * Draws the enhance region as a filled, outlined path over the adorned element. The path's
 * geometry is bound to KeyPoints on the data context and built by PointToGeometryConverter. The
 * path is the adorner's only visual and is stretched over the full arranged size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Paint.Framework;

namespace EasiCamera.UI 
{
    /// <summary>
    /// 画面增强矩形动效
    /// </summary>
    public class EnhanceRectAnimationAdorner : AnimationAdornerBase
    {

        protected Rect ArrangerRect;

        protected Path Path = new Path();

        public EnhanceRectAnimationAdorner(FrameworkElement adornedElement, double width, double height) : base(adornedElement)
        {
            HasDisappearAnimation = false;
            Path.Fill = Application.Current.FindResource("Background.BackgroundBrush0.3") as SolidColorBrush;
            Path.Stroke = Application.Current.FindResource("Background.ButtonChecked") as SolidColorBrush;
            // The thickness is 6 divided by the board's content scale, truncated to an int: scale
            // 2 gives 3, scale 0.5 gives 12 and scale 4 gives 1.
            Path.StrokeThickness =(int)(6 / EC.BoardApi.Board.ContentScale);
            Binding data = new Binding
            {
                Path = new PropertyPath("KeyPoints"),
                Converter = new PointToGeometryConverter()
            };
            BindingOperations.SetBinding(Path, Path.DataProperty, data);
            VisualCollection = new VisualCollection(this) { (Visual)Path };
            ArrangerRect.Height = height;
            ArrangerRect.Width = width;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size retValue = base.ArrangeOverride(finalSize);
            if (VisualCollection.Count > 0)
            {
                // Each FrameworkElement child, here the path, is arranged over the whole final
                // size. Other visuals are skipped by the null-conditional call.
                foreach (Visual child in VisualCollection
                )
                {
                    (child as FrameworkElement)?.Arrange(new Rect(finalSize));
                }
            }
            return retValue;
        }

    }
}
