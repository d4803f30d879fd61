using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EasiCamera.UI
{
    /// <summary>
    /// Hides a camera button while the previewed camera is of the type given as parameter; with no
    /// camera the button shows.
    /// </summary>
    public class VelsatecCameraButtonVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is CameraInfo camera && parameter is VelsatecCameraType type && camera.IsSpecificVelsatecCamera(type)
                ? Visibility.Collapsed
                : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
