using System;
using System.Globalization;
using System.Windows.Data;

namespace EasiCamera.UI
{
    /// <summary>
    /// Compares a bound integer with ConverterParameter: a value below the parameter gives
    /// IsLessThanParameterDefault, any other value its opposite.
    /// </summary>
    public class IntToBoolConverter : IValueConverter
    {
        public bool IsLessThanParameterDefault { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToInt32(value) < System.Convert.ToInt32(parameter) == IsLessThanParameterDefault;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
