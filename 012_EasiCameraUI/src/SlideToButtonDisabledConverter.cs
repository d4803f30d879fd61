/*
 * Converts a board slide into the value used by the IsCanClickDisabled bindings: true only for a
 * slide past the first that holds no wireless camera element.
 */
using Sytazo.Paint.Framework;
using EasiCamera.Control.Elements_;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace EasiCamera.UI {
    public class SlideToButtonDisabledConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if(!(value is Slide slide)) {
                return false;
            }
            // Index 0, or -1 when the slide is not in Slides, gives false. Index 2 with no such
            // element gives true.
            return slide.Elements.OfType<WirelessCameraVisualBrush>().Any() || EC.BoardApi.Slides.IndexOf(slide) < 1 ? false : true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
