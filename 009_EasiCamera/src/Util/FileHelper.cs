using System;
using System.IO;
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
    }
}
