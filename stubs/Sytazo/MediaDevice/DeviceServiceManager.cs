// Stand-in for the maker's Sytazo.MediaDevice services (DirectShow video inputs). It holds no camera:
// the resolutions of each device come from the file "video-inputs.txt" in the folder that the
// environment variable EASICAMERA_DEVICES names, one device a line:
//     <device path>|<width>x<height>,<width>x<height>,...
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
            var folder = Environment.GetEnvironmentVariable("EASICAMERA_DEVICES");
            var file = folder == null ? null : Path.Combine(folder, "video-inputs.txt");
            if (file == null || !File.Exists(file))
            {
                return new List<Size>();
            }

            var line = File.ReadLines(file).Select(l => l.Split('|'))
                .FirstOrDefault(p => p.Length == 2 && string.Equals(p[0], devicePath, StringComparison.OrdinalIgnoreCase));
            return line == null
                ? new List<Size>()
                : line[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(r => r.Trim().Split('x'))
                    .Select(r => new Size(int.Parse(r[0]), int.Parse(r[1])))
                    .ToList();
        }
    }
}
