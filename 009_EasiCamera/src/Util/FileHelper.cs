using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Sytazo.IO;

namespace EasiCamera.Util
{
    public static class FileHelper
    {
        /// <summary>
        /// Deletes a local file; false when it could not be deleted. A missing file counts as
        /// deleted.
        /// </summary>
        public static bool TryDeleteLocalFile(string path)
        {
            try
            {
                File.Delete(path);
                return true;
            }
            catch (Exception e)
            {
                Log.Warn("Could not delete " + path, e);
                return false;
            }
        }
    
        /// <summary>
        /// Copies a file without blocking the caller; an existing target is overwritten.
        /// </summary>
        public static async Task CopyFileAsync(string sourcePath, string targetPath)
        {
            using (var source = File.OpenRead(sourcePath))
            using (var target = File.Create(targetPath))
            {
                await source.CopyToAsync(target);
            }
        }

        /// <summary>
        /// The highest n among the files named description + n (any extension) in the folder, e.g.
        /// 7 for "Picture7.jpg"; 0 when there is none.
        /// </summary>
        public static int FindMaxFileDescription(DirectoryInfo directory, string description)
        {
            var pattern = new Regex("^" + Regex.Escape(description) + @"(\d+)$");
            return directory.GetFiles().Select(f => pattern.Match(Path.GetFileNameWithoutExtension(f.Name)))
                .Where(m => m.Success).Select(m => int.Parse(m.Groups[1].Value)).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// For a folder name: -1 when the folder has no sub-folder of that name, 0 when only the
        /// plain name is taken, else the highest n of the names followed by the numbering pattern,
        /// e.g. 2 for "name(2)" with the pattern \((\d*)\).
        /// </summary>
        public static int FindMaxDirctoryDescription(DirectoryInfo directory, string name, string numberPattern)
        {
            var pattern = new Regex("^" + Regex.Escape(name) + numberPattern + "$");
            return directory.GetDirectories().Select(d => d.Name == name ? 0
                    : pattern.Match(d.Name) is var m && m.Success && int.TryParse(m.Groups[1].Value, out var n) ? n : -1)
                .DefaultIfEmpty(-1).Max();
        }
    }
}
