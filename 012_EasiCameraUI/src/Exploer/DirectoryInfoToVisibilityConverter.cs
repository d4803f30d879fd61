/*
 * Shows a control only while the bound directory lies within the explorer's default directory. A
 * null value, or anything that is not a DirectoryInfo, collapses it, and converting back throws.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace EasiCamera.UI.Exploer
{
    /// <summary>
    /// 图片查看器目录转换器（设置图片浏览器的图片导入器的上一步按钮是否显示）
    /// </summary>
    public class DirectoryInfoToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var dir = value as DirectoryInfo;
            if (dir != null)
            {
                // This is a case-sensitive substring test on full paths, so any path that contains
                // the default path also counts as a match.
                return dir.FullName.Contains(EasiCameraExplorer.DefaultDirectoryInfo.FullName)?Visibility.Visible:Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
