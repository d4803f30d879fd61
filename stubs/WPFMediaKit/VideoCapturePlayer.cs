// Stand-in for the maker's modified WPFMediaKit (camera capture over DirectShow): only the members EasiCamera calls; it opens no camera.
using System.Windows.Threading;

namespace WPFMediaKit.DirectShow.MediaPlayers
{
    /// <summary>
    /// The capture graph behind a VideoCaptureElement, run on its own dispatcher; with no camera
    /// there is nothing to release.
    /// </summary>
    public class VideoCapturePlayer : DispatcherObject
    {
        public void Close()
        {
        }
    }
}
