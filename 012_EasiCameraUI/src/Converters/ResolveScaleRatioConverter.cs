using System;
using System.Globalization;
using System.Windows.Data;
using EasiCamera.Business;

namespace EasiCamera.UI.Converters
{
    /// <summary>
    /// One zoom slider over the board's scale and then the camera's optical zoom: the value is the
    /// board scale as a percentage of its smallest (100 up to max/min*100), plus the camera zoom.
    /// </summary>
    public class ResolveScaleRatioConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var calculator = ((Sc07PictureOperateController)PictureOperateController.CurrentController).RegionCalculator;
            return (int)Math.Round(System.Convert.ToDouble(values[0]) / calculator.MinScaleRatio * 100) + System.Convert.ToInt32(values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            var calculator = ((Sc07PictureOperateController)PictureOperateController.CurrentController).RegionCalculator;
            var boardPart = calculator.MaxScaleRatio / calculator.MinScaleRatio * 100;
            var slider = System.Convert.ToDouble(value);
            return slider <= boardPart
                ? new object[] { slider / 100 * calculator.MinScaleRatio, 0 }
                : new object[] { calculator.MaxScaleRatio, (int)(slider - boardPart) };
        }
    }
}
