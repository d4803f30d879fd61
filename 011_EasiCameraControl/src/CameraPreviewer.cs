/*
 * Extends the WPFMediaKit capture element with four additions: access to the rendered frame as a
 * bitmap, a front-buffer check, copying capture settings from another previewer, and a deferred
 * teardown of the capture player.
 */
using WPFMediaKit.DirectShow.Controls;

namespace EasiCamera.Control
{
    public class CameraPreviewer : VideoCaptureElement
    {
        public System.Windows.Media.Imaging.BitmapSource CameraImage => D3DImage.GetBitmapSource();

        public bool IsFrontBufferAvailable
        {
            // Reports false instead of throwing when D3DImage is null.
            get { return ((System.Windows.Interop.D3DImage)D3DImage)?.IsFrontBufferAvailable ?? false; }
        }

        /// <summary>
        /// D3D渲染图像控件
        /// </summary>
        public System.Windows.Controls.Image VideoImages => VideoImage;

        /// <summary>
        /// 【用于VideoElement】
        /// </summary>
        public void ClonePropertiesFrom(CameraPreviewer from)
        {
            // Only these seven capture settings are copied. Nothing else is carried over from the
            // other previewer.
            UseTrapezoidAdjust = from.UseTrapezoidAdjust;
            TrapezoidOutputHeight = from.TrapezoidOutputHeight;
            TrapezoidOutputWidth = from.TrapezoidOutputWidth;
            TrapezoidTablePath = from.TrapezoidTablePath;
            EnableDenoise = from.EnableDenoise;
            IgnoreFirstTenFrames = from.IgnoreFirstTenFrames;
            EnableSampleGrabbing = from.EnableSampleGrabbing;
        }

        public void FreeResource()
        {
            // The close is queued on the player's dispatcher, so this method returns before the
            // player is closed. The wait for a full collection is capped at 1000 ms, and its
            // result is only logged.
            VideoCapturePlayer.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                VideoCapturePlayer.Close();
                System.GC.Collect();
                var gcStatus = System.GC.WaitForFullGCComplete(1000);
                Sytazo.IO.Log.Info($"FreeResource GC status: {gcStatus}");
            }));
        }
    }
}
