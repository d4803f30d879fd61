using System.Collections.Generic;
using System.IO;

namespace EasiCamera.Util
{
    /// <summary>
    /// The file kinds the program imports, by extension (lower case, with the dot).
    /// </summary>
    public static class FileUtil
    {
        public static readonly List<string> ImageType = new List<string> { ".jpg", ".jpeg", ".png", ".bmp" };

        public static readonly List<string> VideoType = new List<string> { ".mp4", ".avi", ".wmv", ".mov", ".mkv" };

        /// <summary>
        /// The extension in lower case with its dot, e.g. ".jpg"; null when the path has none.
        /// </summary>
        public static string GetFileLowerExtension(string path)
        {
            var extension = Path.GetExtension(path);
            return string.IsNullOrEmpty(extension) ? null : extension.ToLowerInvariant();
        }
    }
}
