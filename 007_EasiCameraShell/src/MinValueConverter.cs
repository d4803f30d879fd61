using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace EasiCamera.Shell
{
    public class MinValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-double values are ignored and NaN counts as 0, so {NaN, 5.0} gives 0. If no
            // doubles are passed, DependencyProperty.UnsetValue is returned.
            var doubles = values.OfType<double>().Select(x => double.IsNaN(x) ? 0d : x).ToList();
            if (doubles.Count == 0)
            {
                return DependencyProperty.UnsetValue;
            }
            return doubles.Min();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
