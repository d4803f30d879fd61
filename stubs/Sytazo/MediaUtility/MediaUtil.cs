// Stand-in for the maker's media information helper (Sytazo.MediaUtility), which reads a video through a helper process: only the members EasiCamera calls; with no decoder here it opens no video.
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
        /// picture is taken). No decoder is here, so every video is reported as not opened and no
        /// picture is written.
        /// </summary>
        public static void GetVideoInfoByProcess(string videoPath, ref OpenState openState, int option, string outputImagePath, bool flag)
        {
            openState = OpenState.Failed;
        }
    }
}
