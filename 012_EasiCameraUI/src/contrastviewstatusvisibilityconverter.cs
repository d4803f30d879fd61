/*
 * Three WPF value converters decide visibility from shared application state reached through EC
 * rather than from the bound value alone. The first shows an element only while a contrast session
 * exists and the bound status is None. The second ignores its input and shows an element while a
 * session exists, has not exited and the sidebar is Normal. The third shows an element only for
 * the board's camera slide. None supports ConvertBack.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EasiCamera.UI
{
    /// 对比视图可视状态转换器
    public class ContrastViewStatusVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null status, such as before the binding resolves, collapses the element.
            if (value == null)
            {
                return Visibility.Collapsed; 
            }

            // Unboxing cast: a non-null value that is not a ContrastViewStatus throws
            // InvalidCastException.
            var contrastViewStatus = (ContrastViewStatus) value;
            if (EC.ContrastViewService?.CurrentSession != null &&
                contrastViewStatus == ContrastViewStatus.None)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// ContrastSessionToVisibilityConverter
    public class ContrastSessionToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value is never read, so the result is recalculated only when the binding
            // itself updates, not when the session or sidebar changes.
            var sessionValue = EC.ContrastViewService?.CurrentSession;
            if (sessionValue != null &&
                sessionValue.Status != ContrastViewStatus.Exited &&
                EC.BoardApi.CurrentSidebarStatus == SidebarStatus.Normal)
            {
                    return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class CameraSlideVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visibility = Visibility.Collapsed;
            var transformSlide = value as TransformSlide;
            if (transformSlide != null)
            {
                // Only the single TransformSlide returned by GetCameraSlide for the current board
                // gets Visible; any other slide or a non-slide value stays Collapsed.
                if (transformSlide.Equals(TransformSlideExtension.GetCameraSlide(EC.BoardApi.Board)))
                {
                    visibility = Visibility.Visible;
                }
            }

            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
