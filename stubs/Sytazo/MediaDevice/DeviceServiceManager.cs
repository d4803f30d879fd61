// Stand-in for the maker's Sytazo.MediaDevice services (DirectShow video inputs). It holds no camera:
// the cameras are the files in the folder that WPFMEDIAKIT_VIDEO_DEVICES names (see the WPFMediaKit
// stand-in); a camera file holds its device path on the first line and its resolutions on the second,
// as "<width>x<height>,<width>x<height>,...".
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Sytazo.MediaDevice.Services
{
    public static class DeviceServiceManager
    {
        public static VideoInputService VideoInputService { get; } = new VideoInputService();
    }

    public class VideoInputService
    {
        /// <summary>
        /// The resolutions the device offers, empty when it is not listed.
        /// </summary>
        public IList<Size> GetAllAvailableResolution(string devicePath)
        {
            var folder = Environment.GetEnvironmentVariable("WPFMEDIAKIT_VIDEO_DEVICES");
            var lines = string.IsNullOrEmpty(folder) || !Directory.Exists(folder)
                ? null
                : Directory.GetFiles(folder).Select(f => File.ReadAllLines(f))
                    .FirstOrDefault(l => l.Length > 1 && string.Equals(l[0].Trim(), devicePath, StringComparison.OrdinalIgnoreCase));
            return lines == null
                ? new List<Size>()
                : lines[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(r => r.Trim().Split('x'))
                    .Select(r => new Size(int.Parse(r[0]), int.Parse(r[1])))
                    .ToList();
        }
    }
}
