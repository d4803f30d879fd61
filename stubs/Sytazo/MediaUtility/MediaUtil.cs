// Stand-in for the maker's media information helper (Sytazo.MediaUtility), which reads a video through a helper process: only the members EasiCamera calls; with no decoder here, a video file that can be read gets a blank placeholder picture.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Sytazo.MediaUtility
{
    public enum OpenState
    {
        Success,
        Failed
    }

    public static class MediaUtil
    {
        /// <summary>
        /// Reads a video and saves a picture of it to outputImagePath (option and flag choose how the
        /// picture is taken). No decoder is here: a video file that can be read gets a blank 640 x 360
        /// JPEG and Success; one that can't be read gets Failed and no picture.
        /// </summary>
        public static void GetVideoInfoByProcess(string videoPath, ref OpenState openState, int option, string outputImagePath, bool flag)
        {
            try
            {
                File.OpenRead(videoPath).Dispose();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                openState = OpenState.Failed;
                return;
            }
            using (var placeholder = new Bitmap(640, 360))
            {
                placeholder.Save(outputImagePath, ImageFormat.Jpeg);
            }
            openState = OpenState.Success;
        }
    }
}
