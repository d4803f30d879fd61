/*
 * Converts a bound TimeSpan to total seconds, with null or non-TimeSpan values giving 0, and back
 * again. ConvertBack casts to double, so any other value throws. Example: 1 min 30 s gives 90.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace EasiCamera.UI
{
    /// <summary>
    /// 时间转换为秒数
    /// </summary>
    public class TimeSpanToSecondConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var timespan = (value as TimeSpan?) ?? TimeSpan.Zero;
            return timespan.TotalSeconds;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return TimeSpan.FromSeconds((double)value);
        }
    }
}
