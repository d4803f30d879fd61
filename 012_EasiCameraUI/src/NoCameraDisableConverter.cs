using System;
using System.Globalization;
using System.Windows.Data;

namespace EasiCamera.UI
{
    /// <summary>
    /// Enables a button only while at least one camera is connected (the bound camera count).
    /// </summary>
    public class NoCameraDisableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToInt32(value) > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
