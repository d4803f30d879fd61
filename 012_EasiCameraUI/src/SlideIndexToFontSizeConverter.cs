/*
 * Picks a font size from the main window's current ActualWidth and from whether the bound
 * TextBlock's text parses as an integer.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace EasiCamera.UI
{
    public class SlideIndexToFontSizeConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {            
            // 16 stays for values that are not a TextBlock and for numeric text at widths of 1500
            // or more. Example: width 1280 gives 14 for "3" and 12 for "abc"; width 1920 gives 16
            // and 12; below 1100 the sizes are 11 and 10.
            var fontSize = 16.0;
            // 如果 1920 * 1080 小于16，小于12，否则16
            if (value is TextBlock block)
            {
                if (Application.Current.MainWindow.ActualWidth < 1500 && Application.Current.MainWindow.ActualWidth >= 1100)
                {
                    fontSize = int.TryParse(block.Text, out _) ? 14 : 12;
                }
                else if (Application.Current.MainWindow.ActualWidth < 1100 && Application.Current.MainWindow.ActualWidth >= 0)
                {
                    fontSize = int.TryParse(block.Text, out _) ? 11 : 10;
                }
                else if (!int.TryParse(block.Text, out _))
                {
                    fontSize = 12;
                }               
            }
            return fontSize;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
