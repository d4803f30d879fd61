using System.Diagnostics;
using System.IO;

namespace EasiCamera.Server.Protocol
{
    public class FileInfoHelper
    {
        public static System.Version GetFileVersion(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return new System.Version(0, 0, 0, 0);
            }

            System.Version.TryParse(FileVersionInfo.GetVersionInfo(fileName).ProductVersion, out System.Version result);
            return result ?? new System.Version(0, 0, 0, 0);
        }
    }
}
