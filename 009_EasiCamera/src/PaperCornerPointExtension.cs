/*
 * Converts between a list of Points and a flat int array laid out as x0, y0, x1, y1 and so on, the
 * form the paper-enhancement calls pass to the SDK, and wraps a point list in an
 * ObservableCollection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace EasiCamera
{
    public static class PaperCornerPointExtension
    {
        /// <summary>
        /// Point点列表转换为坐标数字数组
        /// </summary>
        /// <param name="detectPoints">识别点坐标列表</param>
        /// <returns>识别点坐标数组</returns>
        public static int[] ToCoordinateNumberArray(this IList<Point> detectPoints)
        {
            // A null list gives a null array, which is what ImageFullEnhance ends up passing.
            if (detectPoints == null) return null;

            //Point点列表的一个x和一个y合起来是一个Point
            var index = 0;
            var array = new int[detectPoints.Count * 2];
            for (var i = 0; i < detectPoints.Count; i++)
            {
                // The int cast truncates toward zero. Example: (12.7, 3.2) becomes 12, 3.
                array[index] = (int)detectPoints[i].X;
                array[index + 1] = (int)detectPoints[i].Y;
                index += 2;
            }

            return array;
        }

        /// <summary>
        /// 识别点坐标数组转换成Point点列表
        /// </summary>
        /// <param name="coordinateNumberArray">识别点坐标数组</param>
        /// <returns>Point点列表</returns>
        public static IList<Point> ToPointList(this int[] coordinateNumberArray)
        {
            if (coordinateNumberArray == null) return null;

            IList<Point> list = new List<Point>();
            // Values are read in pairs, so an odd-length array throws IndexOutOfRangeException on
            // its last unpaired value.
            for (var i = 0; i < coordinateNumberArray.Length; i += 2)
            {
                list.Add(new Point(coordinateNumberArray[i], coordinateNumberArray[i + 1]));
            }

            return list;
        }

        /// <summary>
        /// Point点列表转换为ObservableCollection的Point列表
        /// </summary>
        /// <param name="detectPoints">识别点坐标列表</param>
        /// <returns>ObservableCollection列表</returns>
        public static ObservableCollection<Point> ToObservablePoints(this IList<Point> detectPoints)
            => new ObservableCollection<Point>(detectPoints);
    }
}
