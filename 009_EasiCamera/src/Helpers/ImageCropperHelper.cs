/*
 * Puts the native cropping and enhancement library behind one shared lock, which both enhance
 * calls and Release take, so none of them overlap. Init has to run first: it loads the model file
 * and picks a thread count. An enhance call with corner points first runs Adjust, which writes a
 * corrected image under a new GUID name in EC.Path.TempFolder, and then enhances that file instead
 * of the input. HasRelease is checked before each native call, so work stops once Release has run
 * or Init has failed. Every failure is reported as false, never as an exception.
 */
using Sytazo.IO;
using EasiCamera.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace EasiCamera.Helpers
{
    /// <summary>
    /// 图片处理工具类
    /// </summary>
    internal static class ImageCropperHelper
    {
        private static readonly object LockObject = new object();

        private const string ModelPath = "models\\dexined_mbv4-100-tf265.tflite";
        private const int MaxCount = 100;


        private static bool HasRelease = false;

        /// <summary>
        /// 初始化
        /// </summary>
        public static bool Init()
        {
            // For example, 8 processors give 4 threads, and 2 or 3 processors give 2.
            int threadNum = System.Environment.ProcessorCount >= 4 ? 4 : 2;
            var result = WindowCropperWrapper.Init(ModelPath, threadNum, false);

            // A failed Init leaves HasRelease true, so later enhance calls return false without
            // touching the native library.
            HasRelease = !result;

            return result;
        }

        /// <summary>
        /// 释放
        /// </summary>
        public static void Release()
        {
            // The lock stops Release from freeing native state while an enhance call holding the
            // same lock is still using it.
            lock (LockObject)
            {
                WindowCropperWrapper.Release();
                HasRelease = true;
            }
        }

        /// <summary>
        /// 纸质增强
        /// </summary>
        public static bool EnhancePaper(string inputImagePath, IList<Point> points, string outputImagePath)
        {
            lock (LockObject)
            {
                // With null points the input goes straight to enhancement. points.Count is passed
                // on as the count that goes with the pinned array.
                if (points != null)
                {
                    DaPoint[] inputPoints = ConvertToDaPoints(points);
                    if (!TryGetDetectImage(inputImagePath, inputPoints, points.Count, out var detectEdgeImagePath))
                    {
                        return false;
                    }

                    inputImagePath = detectEdgeImagePath;
                }

                // This covers the null-points path, which never reaches the check inside
                // TryGetDetectImage.
                if (HasRelease)
                {
                    return false;
                }

                if (!WindowCropperWrapper.EnhancePaper(inputImagePath, outputImagePath))
                {
                    Log.Error($"{nameof(WindowCropperWrapper)}.{nameof(WindowCropperWrapper.EnhancePaper)} Failed!");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 照片增强
        /// </summary>
        public static bool EnhancePhoto(string inputImagePath, IList<Point> points, string outputImagePath)
        {
            lock (LockObject)
            {
                if (points != null)
                {
                    DaPoint[] inputPoints = ConvertToDaPoints(points);
                    if (!TryGetDetectImage(inputImagePath, inputPoints, points.Count, out var detectEdgeImagePath))
                    {
                        return false;
                    }

                    inputImagePath = detectEdgeImagePath;
                }

                if (HasRelease)
                {
                    return false;
                }

                if (!WindowCropperWrapper.EnhancePhoto(inputImagePath, outputImagePath))
                {
                    Log.Error($"{nameof(WindowCropperWrapper)}.{nameof(WindowCropperWrapper.EnhancePhoto)} Failed!");
                    return false;
                }
            }

            return true;
        }

        #region 私有方法

        /// <summary>
        /// 转换坐标
        /// </summary>
        private static DaPoint[] ConvertToDaPoints(IList<Point> points)
        {
            //将传入的边点信息转化为原图像坐标系边点
            DaPoint[] sourcePoints = new DaPoint[points.Count];
            // The int cast truncates toward zero: 10.9 becomes 10 and -0.5 becomes 0.
            for (int i = 0; i < points.Count; i++)
            {
                sourcePoints[i] = new DaPoint { X = (int)points[i].X, Y = (int)points[i].Y };
            }

            return sourcePoints;
        }

        /// <summary>
        /// 修正边缘
        /// </summary>
        private static unsafe bool TryGetDetectImage(string inputImagePath, DaPoint[] points, int count, out string detectImagePath)
        {
            detectImagePath = string.Empty;
            // A fresh GUID per call keeps intermediate files from overwriting each other. Nothing
            // here deletes them afterwards.
            var detectEdgeImagePath = Path.Combine(EC.Path.TempFolder,
                            $"{System.Guid.NewGuid():N}.jpg");
            // Pinning keeps the array's address fixed during the native call. An empty point list
            // makes points[0] throw IndexOutOfRangeException before anything runs.
            fixed (DaPoint* p = &points[0])
            {
                if (HasRelease)
                {
                    return false;
                }

                if (!WindowCropperWrapper.Adjust(inputImagePath, (IntPtr)p, count, detectEdgeImagePath))
                {
                    Log.Error($"{nameof(WindowCropperWrapper)}.{nameof(WindowCropperWrapper.Adjust)} Failed!");
                    return false;
                }
            }

            // The out path is set only on success; on failure it stays empty.
            detectImagePath = detectEdgeImagePath;

            return true;
        }
        #endregion
    }
}
