// Stand-in for the maker's modified WPFMediaKit (camera capture over DirectShow): only the members EasiCamera calls; it opens no camera and shows no video.
using System;
using System.IO;
using System.Linq;
using DirectShowLib;

namespace WPFMediaKit.DirectShow.Controls
{
    public static class MultimediaUtil
    {
        /// <summary>
        /// Names the folder that lists the cameras: one file per camera, named by the camera's
        /// name, holding its device path.
        /// </summary>
        private const string DevicesFolderVariable = "WPFMEDIAKIT_VIDEO_DEVICES";

        /// <summary>
        /// The cameras plugged in, as listed in the folder that DevicesFolderVariable names (none
        /// when it is not set).
        /// </summary>
        public static DsDevice[] PhysicsVideoInputDevices
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable(DevicesFolderVariable);
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                {
                    return new DsDevice[0];
                }
                return Directory.GetFiles(folder).OrderBy(x => x)
                    .Select(x => new DsDevice(Path.GetFileNameWithoutExtension(x), File.ReadAllText(x).Trim()))
                    .ToArray();
            }
        }
    }
}
