/*
 * Converts a score into an IsLargeArc flag: above 50 gives true, 50 or below gives false, and any
 * input that is not a double gives true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace EasiCamera.UI
{
    public class ScoreToIsLargeArcConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                double score = (double)value;
                return score > 50;
            }

            return true;
        }

        /// <summary>
        /// One-way only; a two-way binding would throw here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
