/*
 * Converts a bound value to a bool that is true only when its integer value is above zero, e.g. 0
 * or null gives false and 3 gives true.
 */
namespace EasiCamera.UI
{
    using System;
    using System.Windows.Data;

    public class TakePhotoButtonEnableConverter: IValueConverter
    {
        public object Convert(object values, Type targetType, 
            object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ToInt32(values) > 0;
        }

        public object ConvertBack(object value, Type targetTypes, 
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the source-to-target direction is supported.
            throw new NotSupportedException();
        }
    }
}
