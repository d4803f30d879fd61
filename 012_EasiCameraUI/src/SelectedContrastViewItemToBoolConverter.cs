/*
 * Binding converter that returns true when the bound value is null and false otherwise, and works
 * one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace EasiCamera.UI
{
    public class SelectedContrastViewItemToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
