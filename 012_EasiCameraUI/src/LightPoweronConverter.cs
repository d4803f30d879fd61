using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace EasiCamera.UI
{
    /// <summary>
    /// Fills the light button's icon yellow while the camera light is on, white while it is off.
    /// </summary>
    public class LightPoweronConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isOn && isOn ? Brushes.Gold : Brushes.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
