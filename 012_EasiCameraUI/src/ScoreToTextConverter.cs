/*
 * Formats a double score as a whole number in invariant culture; any other input returns the
 * double 0, not a string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EasiCamera.UI
{
    public class ScoreToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                double score = (double) value;
                // Math.Round rounds halves to even, so 72.5 shows 72 and 73.5 shows 74.
                return Math.Round(score).ToString(CultureInfo.InvariantCulture);
            }

            return 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
