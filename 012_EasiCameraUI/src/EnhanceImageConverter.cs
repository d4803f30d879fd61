/*
 * Turns a bound list of enhanced-image entries into a bitmap by loading the file of the first
 * entry flagged as chosen, and gives null otherwise; conversion back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using EasiCamera.Helpers;

namespace EasiCamera.UI
{
    class EnhanceImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var list = value as List<EnhanceImageInfo>;
            // A null value, another type or a list with no chosen entry all lead to null.
            var info = value is List<EnhanceImageInfo> ? list.FirstOrDefault(x => x.IsChoosed) : null;
            if (info != null)
            {
                return ImageHelper.BitmapImageFromFile(info.FilePath);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
