using System;
using System.IO;

namespace EasiCamera.Shell
{
    /// <summary>
    /// Copies support folders shipped beside the program into the application-data folder.
    /// </summary>
    public static class FileExtractHelper
    {
        /// <summary>
        /// %AppData%\Velsatec\EasiCamera, the folder the log also lives under.
        /// </summary>
        public static string GetAppDataEasiCameraDirectory()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Velsatec", "EasiCamera");
        }

        /// <summary>
        /// Copies SupportFiles\folderName under the program folder to targetDirectory\folderName,
        /// overwriting older copies; does nothing when the program ships no such folder.
        /// </summary>
        public static void ExtractFolderFromSupportFiles(string folderName, string targetDirectory)
        {
            var source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SupportFiles", folderName);
            if (!Directory.Exists(source))
            {
                return;
            }
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(targetDirectory, folderName, file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }
    }
}
