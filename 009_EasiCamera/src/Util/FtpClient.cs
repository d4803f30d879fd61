using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace EasiCamera.Util
{
    /// <summary>
    /// FTP client over <see cref="FtpWebRequest"/>: lists, sizes, downloads and deletes files of
    /// one server. Paths are absolute on the server ("/dir/file"). Failures throw WebException,
    /// except in TryDownloadFile.
    /// </summary>
    public class FtpClient
    {
        private readonly string _uri;
        private readonly NetworkCredential _credential;

        public FtpClient(string uri, string userName, string password)
        {
            _uri = uri.TrimEnd('/');
            _credential = new NetworkCredential(userName, password);
        }

        /// <summary>
        /// The names of the folders in the directory.
        /// </summary>
        public string[] ListDirectories(string directory)
        {
            return ListDetails(directory).Where(l => l.StartsWith("d")).Select(EntryName).ToArray();
        }

        /// <summary>
        /// The names of the files in the directory.
        /// </summary>
        public IEnumerable<string> LisFiles(string directory)
        {
            return ListDetails(directory).Where(l => l.StartsWith("-")).Select(EntryName).ToList();
        }

        public long GetFileSize(string path)
        {
            using (var response = Send(path, WebRequestMethods.Ftp.GetFileSize))
            {
                return response.ContentLength;
            }
        }

        /// <summary>
        /// Downloads the file to localPath; false (and no local file left) when that fails.
        /// </summary>
        public bool TryDownloadFile(string path, string localPath)
        {
            try
            {
                using (var response = Send(path, WebRequestMethods.Ftp.DownloadFile))
                using (var stream = response.GetResponseStream())
                using (var file = File.Create(localPath))
                {
                    stream.CopyTo(file);
                }
                return true;
            }
            catch (Exception e)
            {
                Sytazo.IO.Log.Warn("FTP download of " + path + " failed", e);
                FileHelper.TryDeleteLocalFile(localPath);
                return false;
            }
        }

        public void DeleteFile(string path)
        {
            Send(path, WebRequestMethods.Ftp.DeleteFile).Close();
        }

        public void RemoveDirectory(string path)
        {
            Send(path, WebRequestMethods.Ftp.RemoveDirectory).Close();
        }

        /// <summary>
        /// The lines of a Unix-style long listing ("drwxr-xr-x 1 owner group 0 Jan 1 00:00 name").
        /// </summary>
        private List<string> ListDetails(string directory)
        {
            using (var response = Send(directory.TrimEnd('/') + "/", WebRequestMethods.Ftp.ListDirectoryDetails))
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }
        }

        /// <summary>
        /// The name is what follows the eight fields before it, so it may hold spaces.
        /// </summary>
        private static string EntryName(string line)
        {
            return line.Split(new[] { ' ' }, 9, StringSplitOptions.RemoveEmptyEntries).Last().TrimStart();
        }

        private FtpWebResponse Send(string path, string method)
        {
            var request = (FtpWebRequest)WebRequest.Create(_uri + path);
            request.Method = method;
            request.Credentials = _credential;
            request.UsePassive = true;
            return (FtpWebResponse)request.GetResponse();
        }
    }
}
