/*
 * Turns a sort-filter value into localized display text for bindings. Converting back throws, so
 * only one-way bindings work.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Sytazo.Windows.Localization;

namespace EasiCamera.UI.Exploer
{
    /// <summary>
    /// 过滤器资源名对应的文件名过滤器
    /// </summary>
    public class SortFilter2NameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            // Example: Time becomes the key Lang.EasiExplorer.FileSortFilter.Time; a null value
            // gives empty text.
            return Lang.Get("Lang.EasiExplorer.FileSortFilter." + value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
