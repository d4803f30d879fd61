/*
 * Converters that show an element only when an integer binding value is above or below a threshold
 * given as the converter parameter. Shared instances are exposed as MoreThanConverter and
 * LessThanConverter. ConvertBack is not supported by either.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EasiCamera.UI
{
    public static class IntToVisibilityConverter
    {
        public static readonly IntMoreThanToVisibilityConverter MoreThanConverter = new IntMoreThanToVisibilityConverter();
        public static readonly IntLessThanToVisibilityConverter LessThanConverter = new IntLessThanToVisibilityConverter();

        public static object GetVisibility(object value, object parameter, Func<int, int, bool> func)
        {
            // A missing parameter compares against 0, so MoreThanConverter alone shows the element
            // for positive values.
            if (parameter == null)
            {
                parameter = 0;
            }

            // Convert.ToInt32 accepts numeric strings, so a XAML parameter of "2" with value 3 and
            // the more-than test yields Visible. A non-numeric value throws.
            var number = Convert.ToInt32(value);
            var standNumber = Convert.ToInt32(parameter);
            if (func(number, standNumber))
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }
    }

    public class IntMoreThanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return IntToVisibilityConverter.GetVisibility(value, parameter, (x, y) => x > y);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class IntLessThanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return IntToVisibilityConverter.GetVisibility(value, parameter, (x, y) => x < y);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
