/*
 * Turns the bound collection of points into a closed polygon geometry for the enhance rectangle.
 * Each point is divided by the camera brush's scale ratio and written into path markup after a
 * single M, so the later pairs become line segments. The markup is closed with Z.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using EasiCamera.Util;

namespace EasiCamera.UI
{
    internal class PointToGeometryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ObservableCollection < Point > points = value as ObservableCollection<Point>;
            // Any value that is not an ObservableCollection<Point>, including null, gives null.
            if (points == null)
            {
                return null;
            }

            StringBuilder pathBuilder = new StringBuilder();
            
            pathBuilder.Append("M");

            //转换成比例
            IBoard board = EC.BoardApi.Board;
            TransformSlide cameraSlide = board.GetCameraSlide();
            CameraVisualBrush cameraVisualBrush =
                VisualHelper.FindVisualDescendant<CameraVisualBrush>(cameraSlide);
            // The ratio comes from the CameraVisualBrush found under the board's camera slide.
            // With ratio 2, the point (400, 300) becomes (200, 150).
            double ratio = cameraVisualBrush.ScaleRatio;
            
            Matrix matrix = Matrix.Identity;
            matrix.Scale(1 / ratio, 1 / ratio);
            foreach (Point point in points)
            {
                Point scaledPoint = matrix.Transform(point);
                // Coordinates are written with the invariant culture so the path string stays unambiguous.
                pathBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0},{1} ", scaledPoint.X, scaledPoint.Y));
            }
            // An empty collection gives an empty geometry.
            if (points.Count == 0)
            {
                return Geometry.Empty;
            }
            pathBuilder.Append("Z");

            // For three points, the parsed string reads like M10,10 50,10 50,40 Z.
            return new GeometryConverter().ConvertFromString(pathBuilder.ToString()) as Geometry;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
