/*
 * Wraps GarvitiaSdk paper detection and enhancement. PaperDetect returns the corner points the SDK
 * finds, and ImageEnhance can take them back, flattened to an x,y int array, to enhance that area.
 * ImageEnhance checks that the input file and the output folder exist, picks EnhancePaper or
 * EnhancePhoto by EnhanceType, logs the SDK's integer code and casts it to EnhanceResult.
 * ImageFullEnhance passes null points, which ToCoordinateNumberArray turns into a null array.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Sytazo.IO;
using EasiCamera.Util;

namespace EasiCamera
{
    public static class ImageEnhanceHelper
    {
        /// <summary>
        /// The paper's four corners found by the SDK, or null when it returns an error.
        /// </summary>
        public static IList<Point> PaperDetect(string inputImagePath)
        {
            var detectResult = GarvitiaSdk.DetectPaper(inputImagePath, null, out var result);
            Log.Info($"[ImageEnhance]Paper detect error code:{detectResult}");
            // Only code 0 counts as success; the flat int result is paired into points, and any
            // other code returns null.
            return detectResult == 0 ? result.ToPointList() : null;
        }

        public static EnhanceResult ImageEnhance(string inputPaperImagePath, string outputPaperImagePath, IList<Point> detectPoints, EnhanceType type)
        {
            if (!File.Exists(inputPaperImagePath))
            {
                throw new FileNotFoundException("无法找到图片", nameof(inputPaperImagePath));
            }

            if (!Directory.Exists(Path.GetDirectoryName(outputPaperImagePath)))
            {
                throw new DirectoryNotFoundException("无法找到图片保存目录");
            }

            Log.Info("[ImageEnhance]Prepare to enhance image.");

            switch (type)
            {
                case EnhanceType.PrintPaper:
                    var printEnhanceResult = GarvitiaSdk.EnhancePaper(inputPaperImagePath, detectPoints.ToCoordinateNumberArray(), outputPaperImagePath);
                    Log.Info($"[ImageEnhance]Paper enhance error code:{printEnhanceResult}");
                    return (EnhanceResult)printEnhanceResult;

                case EnhanceType.ColorPhoto:
                    var photoEnhanceResult = GarvitiaSdk.EnhancePhoto(inputPaperImagePath, detectPoints.ToCoordinateNumberArray(), outputPaperImagePath);
                    Log.Info($"[ImageEnhance]Photo enhance error code:{photoEnhanceResult}");
                    return (EnhanceResult)photoEnhanceResult;

                default:
                    // Any other EnhanceType returns Unknow without calling the SDK.
                    return EnhanceResult.Unknow;
            }
        }

        public static void ImageFullEnhance(string inputImagePath, string enhanceImageSavePath, EnhanceType type)
        {
            Log.Info($"[ImageEnhance]Prepare to full image enhance, file path {inputImagePath}");

            // A missing input file is skipped with only the log line above, so the
            // FileNotFoundException in ImageEnhance is not reached from here; the output-folder
            // check still applies.
            if (File.Exists(inputImagePath))
            {
                ImageEnhance(inputImagePath, enhanceImageSavePath, null, type);
            }
        }
    }
}
