/*
 * Sorts raw measurements into fixed, labelled ranges: launch time, live time, image-enhance time,
 * image size, operated-image count, QR-code request time and countdown length. The labels are
 * Chinese text, so each reading becomes one of a small set of strings. Every method is a chain of
 * strictly-less-than checks in rising order; the first bound the value is under picks the label,
 * and the last return catches everything else. Upper bounds are exclusive, so a value equal to a
 * bound goes into the next range up. The class also holds a shared observable list of log strings.
 */
namespace EasiCamera
{
    public static class DiagnosticsLog
    {
        /// <summary>
        /// Extension method on long, so it can be called as `elapsed.ConvertLaunchTimeToString()`;
        /// the input is in milliseconds, e.g. exactly 500 fails `&lt; 500` and returns the 0.5~1
        /// second label.
        /// </summary>
        public static string ConvertLaunchTimeToString(this long totalMilliseconds)
        {
            // Zero and negative durations also fall into this first range.
            if (totalMilliseconds < 500)
            {
                return "0.5秒以内";
            }

            if (totalMilliseconds < 1000)
            {
                return "0.5~1秒";
            }

            if (totalMilliseconds < 2000)
            {
                return "1~2秒";
            }

            if (totalMilliseconds < 3000)
            {
                return "2~3秒";
            }

            if (totalMilliseconds < 5000)
            {
                return "3~5秒";
            }

            if (totalMilliseconds < 9000)
            {
                return "5~9秒";
            }

            if (totalMilliseconds < 20000)
            {
                return "9~20秒";
            }

            if (totalMilliseconds < 45000)
            {
                return "20~45秒";
            }


            return "大于45秒";
        }

        /// <summary>
        /// Input is seconds, and the labels switch from seconds to minutes from 60 on, e.g. 299.9
        /// returns the 1~5 minute label and 300 returns the 5~10 minute one.
        /// </summary>
        public static string ConvertLiveTimeToString(double totalSeconds)
        {
            // A NaN input fails every comparison, because NaN is never less than anything, so it
            // falls through to the final "over 80 minutes" label.
            if (totalSeconds < 10)
            {
                return  "10秒以内";
            }

            if (totalSeconds < 30)
            {
                return "10~30秒";
            }


            if (totalSeconds < 60)
            {
                return "30~60秒";
            }


            if (totalSeconds < 300)
            {
                return "1~5分钟";
            }


            if (totalSeconds < 600)
            {
                return "5~10分钟";
            }


            if (totalSeconds < 900)
            {
                return "10~15分钟";
            }


            if (totalSeconds < 1200)
            {
                return "15~20分钟";
            }


            if (totalSeconds < 1800)
            {
                return "20~30分钟";
            }


            if (totalSeconds < 2400)
            {
                return "30~40分钟";
            }


            if (totalSeconds < 3600)
            {
                return "40~60分钟";
            }


            if (totalSeconds < 4800)
            {
                return "60~80分钟";
            }


            return "大于80分钟";
        }

        /// <summary>
        /// Same bounds as ConvertQrCodeRequestTimeSpan, but on a double, so fractional seconds land
        /// in the first range, e.g. 0.7 gives the within-1-second label.
        /// </summary>
        public static string ConvertImageEnhanceServiceTimeToString(double totalSeconds)
        {
            if (totalSeconds < 1)
            {
                return  "1秒以内";
            }

            if (totalSeconds < 2)
            {
                return "1~2秒";
            }


            if (totalSeconds < 3)
            {
                return "2~3秒";
            }


            if (totalSeconds < 5)
            {
                return "3~5秒";
            }


            if (totalSeconds < 9)
            {
                return "5~9秒";
            }


            if (totalSeconds < 11)
            {
                return "9~11秒";
            }


            if (totalSeconds < 13)
            {
                return "11~13秒";
            }


            if (totalSeconds < 15)
            {
                return "13~15秒";
            }


            if (totalSeconds < 17)
            {
                return "15~17秒";
            }


            if (totalSeconds < 20)
            {
                return "17~20秒";
            }


            if (totalSeconds < 25)
            {
                return "20~25秒";
            }


            return "大于25秒";
        }

        /// <summary>
        /// Reports file size in kilobytes of 1024 bytes, with 1M meaning 1024 K here.
        /// </summary>
        public static string ConvertImageSizeToMyouMessage(long sizeInByte)
        {
            // Integer division truncates, e.g. 1,048,575 bytes gives 1023 K and the 500K-1M label,
            // while 1,048,576 gives 1024 K and the 1M-2M label; negative sizes above -1024 become
            // 0 and take the first label.
            long sizeInKilobyte = sizeInByte / 1024;

            if (sizeInKilobyte < 500)
            {
                return "0-500K";
            }

            if (sizeInKilobyte < 1024)
            {
                return "500K-1M";
            }

            if (sizeInKilobyte < 2048)
            {
                return "1M-2M";
            }

            if (sizeInKilobyte < 3072)
            {
                return "2M-3M";
            }


            return "3M以上";
        }

        /// <summary>
        /// Counts below 1, including negatives, all give the zero-images label; 17 or more gives
        /// the over-16 label.
        /// </summary>
        public static string ConvertImageOperatedCount(int operatedCount)
        {
            if (operatedCount < 1)
            {
                return  "0张";
            }

            if (operatedCount < 3)
            {
                return "1~2张";
            }


            if (operatedCount < 5)
            {
                return "3~4张";
            }


            if (operatedCount < 8)
            {
                return "5~7张";
            }


            if (operatedCount < 12)
            {
                return "8~11张";
            }


            if (operatedCount < 17)
            {
                return "12~16张";
            }


            return "大于16张";
        }

        /// <summary>
        /// Because the input is an int, the within-1-second label only comes from 0 or negative
        /// values, and the 1~2 second label only from exactly 1.
        /// </summary>
        public static string ConvertQrCodeRequestTimeSpan(int totalSeconds)
        {
            if (totalSeconds < 1)
            {
                return "1秒以内";
            }

            if (totalSeconds < 2)
            {
                return "1~2秒";
            }


            if (totalSeconds < 3)
            {
                return "2~3秒";
            }


            if (totalSeconds < 5)
            {
                return  "3~5秒";
            }


            if (totalSeconds < 9)
            {
                return "5~9秒";
            }


            if (totalSeconds < 11)
            {
                return "9~11秒";
            }


            if (totalSeconds < 13)
            {
                return "11~13秒";
            }


            if (totalSeconds < 15)
            {
                return "13~15秒";
            }


            if (totalSeconds < 17)
            {
                return "15~17秒";
            }


            if (totalSeconds < 20)
            {
                return "17~20秒";
            }


            if (totalSeconds < 25)
            {
                return "20~25秒";
            }


            return "大于25秒";
        }

        /// <summary>
        /// Any value under 2, including 0 and negatives, returns the 1-second label, while 2 and 3
        /// each get their own label.
        /// </summary>
        public static string ConvertCountDownTimeSpan(int totalSeconds)
        {
            if (totalSeconds < 2)
            {
                return  "1秒";
            }

            if (totalSeconds < 3)
            {
                return "2秒";
            }


            if (totalSeconds < 4)
            {
                return  "3秒";
            }


            if (totalSeconds < 5)
            {
                return "4~5秒";
            }


            // Every value of 5 or more reaches this return, however large.
            return "6~10秒";
        }

        /// <summary>
        /// 打包的出最近几条日志，
        /// </summary>
        public static readonly System.Collections.ObjectModel.ObservableCollection<string> LogCollection = new System.Collections.ObjectModel.ObservableCollection<string>();
    }
}
