/*
 * InitGarvitiaSdk has to complete before any detection or enhancement call, because those get the
 * SDK object from the manager that is stored only after Connect succeeds. The BMP helpers need no
 * connection.
 */
using Sytazo.RemoteObject;
using ValsaTix;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace EasiCamera
{
    /// <summary>
    /// Thin static wrapper over the helper process: it converts images to and from BMP bytes and
    /// forwards paper detection and enhancement calls to the remote GarvitiaSdk object.
    /// </summary>
    public static class GarvitiaSdk
    {
        private static RemoteProcessManager _remoteProcessManager;

        /// <summary>
        /// Encodes the image as a single BMP frame and returns the bytes, which are copied out
        /// before the stream is disposed.
        /// </summary>
        public static byte[] BitmapImageToBmpBytes(BitmapImage bmp)
        {
            using (var ms = new MemoryStream())
            {
                var encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bmp));
                encoder.Save(ms);
                return ms.ToArray();
            }
        }

        public static BitmapImage BmpBytesToBitmapImage(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad makes EndInit read the whole stream, so the image stays usable after the
                // using block disposes it.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = ms;
                bitmap.EndInit();
                return bitmap;
            }
        }

        public static async Task InitGarvitiaSdk()
        {
            var remoteProcessManager = new RemoteProcessManager(typeof(ValsaTix.GarvitiaSdk).Assembly);
            // The field is assigned only after Connect returns, so a failed connection leaves any
            // earlier manager in place.
            await remoteProcessManager.Connect();
            _remoteProcessManager = remoteProcessManager;
        }

        /// <summary>
        /// Returns the remote return code and passes the detected result array back through the out
        /// parameter; lastFramePaper is forwarded as given.
        /// </summary>
        public static int DetectPaper(string inputImgPath, int[] lastFramePaper, out int[] result)
        {
            var paperInfo = GetSdk().DetectPaper(inputImgPath, lastFramePaper);
            result = paperInfo.Result;
            return paperInfo.ReturnCode;
        }

        private static ValsaTix.GarvitiaSdk GetSdk()
        {
            // Each call asks the manager for the object again; nothing is cached here.
            return _remoteProcessManager.GetObject<ValsaTix.GarvitiaSdk>();
        }

        public static int EnhancePhoto(string inputImgPath, int[] paper, string outputImgPath)
        {
            return GetSdk().EnhancePhoto(inputImgPath, paper, outputImgPath);
        }

        public static int EnhancePaper(string inputImgPath, int[] paper, string outputImgPath)
        {
            return GetSdk().EnhancePaper(inputImgPath, paper, outputImgPath);
        }
    }
}
