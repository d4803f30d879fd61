/*
 * Turns a stroke thickness into a dash pattern: a dash of 1.2 thicknesses and a gap of 120
 * thicknesses, since dash values scale with the stroke thickness. Thickness 5 gives {6, 120}. The
 * value must be a boxed double, and conversion is one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace EasiCamera.UI
{
    class PathStrokeDashArrayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double thickness = (double) value;
            return new DoubleCollection(){thickness * 1.2, 120};
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
