/*
 * Turns a bound PlayState into true only for Play. A null or non-PlayState value throws on the
 * unboxing cast, and ConvertBack is unsupported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using EasiCamera.Control;

namespace EasiCamera.UI
{
    /// <summary>
    /// 视频状态状态转为bool
    /// </summary>
    internal class MediaStateToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (PlayState)value == PlayState.Play;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
