/*
 * Turns the one bound CanProject flag into the projection button's look: one converter picks the
 * icon geometry and the other picks the localized label. Both treat only a boxed true as
 * projecting, and neither converts back.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Sytazo.Windows.Localization;

namespace EasiCamera.UI.Converters
{
    /// <summary>
    /// The screen-projection button's icon: a screen, struck through while wireless cameras may
    /// not project (CanProject false).
    /// </summary>
    public class ProjectedToPathConverter : IValueConverter
    {
        private static readonly Geometry Projecting = Geometry.Parse("M0,0 L20,0 L20,14 L0,14 Z M6,18 L14,18");
        /// <summary>
        /// Same screen outline and stand as Projecting, plus one diagonal stroke from bottom-left
        /// to top-right that strikes it through.
        /// </summary>
        private static readonly Geometry NotProjecting = Geometry.Parse("M0,0 L20,0 L20,14 L0,14 Z M6,18 L14,18 M0,18 L20,0");

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // False, null or any non-bool value falls through to NotProjecting, and both shapes
            // are built once and shared by every binding.
            return value is bool canProject && canProject ? Projecting : NotProjecting;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The screen-projection button's text: what a click does next.
    /// </summary>
    public class ProjectedToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True gives the stop action's key and anything else gives the start action's key,
            // resolved through Lang.Get on every conversion.
            return Lang.Get(value is bool canProject && canProject
                ? "Lang.DisplayToolBar.StopScreenProjection"
                : "Lang.DisplayToolBar.ScreenProjection");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
