/*
 * Groups explorer items under a camera name looked up from a 12-character suffix in each file
 * name, and puts everything else under "Others". Grouping also sets each file's GroupSortHint as a
 * side effect.
 */
using Sytazo.EasiUI.Controls.Explorer;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace EasiCamera.UI.Exploer
{
    public class FileGroupDescription : GroupDescription
    {
        public string CurrentFileTypeFilter { get; set; } = FileFilterExtension.MediaFilter ;
        /// <summary>
        /// Matches an underscore followed by 12 letters or digits at the end of the name without its
        /// extension.
        /// </summary>
        private string _pattern = @".*_[a-zA-Z0-9]{12}$";

        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            var fileItem = item as FileItem;
            // Only files are grouped by camera.
            if (fileItem != null && fileItem.Type == FileType.File)
            {
                return GroupFile(fileItem);
            }
            else
            {
                return "Others";
            }
        }

        private string GroupFile(FileItem fileItem)
        {
            var fileName = fileItem.Name.ToString();
            var writeName = fileName.Substring(0, fileName.LastIndexOf('.'));
            var match = Regex.IsMatch(writeName, _pattern);
            if (match)
            {
                // For "cam_A1B2C3D4E5F6.mp4" the suffix is "A1B2C3D4E5F6"; the pattern guarantees
                // that exactly 12 characters follow the last underscore.
                var mac = writeName.Substring(writeName.LastIndexOf('_') + 1, 12);
                bool isFind = NameObtainer.MacNamePairs.ContainsKey(mac);
                // A known suffix whose camera is among the wireless cameras gives 2, and a known
                // suffix alone gives 1. An unknown suffix gives 0, and its file still goes to
                // "Others".
                fileItem.GroupSortHint = isFind ? (IsOnline(mac) ? 2 : 1) : 0;
                return isFind ? NameObtainer.MacNamePairs[mac] : "Others";
            }
            else
            {
                fileItem.GroupSortHint = 0;
                return "Others";
            }
        }
        private bool IsOnline(string mac)
        {
            // String equality here is ordinal and case-sensitive, so the suffix must match
            // CameraMac exactly.
            return EC.CameraApi.DeviceViewModel.WirelessCameras.Any(w=>w.CameraMac==mac);
        }
    }
}
