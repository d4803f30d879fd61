/*
 * Copies photos from a wireless camera's FTP server into local per-day folders and trims the
 * remote side. HandleWirelessCameraFilesAsync walks each folder under the remote root and derives
 * a timestamp from each file name with GetCreateTimeFromFileName. That timestamp sets the local
 * folder, the local file name, the file's write time and the age test in DeleteOutDateFiles.
 * DeleteEmptyDirectories then removes remote folders that have become empty. Each call opens its
 * own client and keeps nothing between calls.
 */
using System;
using System.IO;
using Sytazo.IO;
using EasiCamera.Util;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace EasiCamera.Business.Services
{
    public class FtpHelper
    {
        /// <summary>
        /// Remote root; every listing, download and delete path is built under it.
        /// </summary>
        private const string Sc08Directory = "/VELSATEC";
        /// <summary>
        /// Age in days, counted from the time in the file name rather than any FTP metadata, after
        /// which a remote file is deleted.
        /// </summary>
        private const double OutDateDays = 30;
        private const string UserName = "root";
        private const string Password = "<ftp-password>";

        /// <summary>
        /// Downloads every photo under /VELSATEC into per-day local folders, skipping files already
        /// present with the same size and deleting remote files older than 30 days. Maps
        /// WebException to WebError, IOException to DiskError and anything else to UnknownError.
        /// </summary>
        public static async Task<FtpResult> HandleWirelessCameraFilesAsync(string ip, string mac, string userName = "root", string password = "<ftp-password>")
        {
            await Task.Delay(3000);
            try
            {
                Log.Info("开始下载无线展台文件，展台mac为" + mac + "，ip为" + ip);
                // EASICAMERA_CAMERA_FTP_PORT names another port than FTP's own.
                var client = new FtpClient($@"ftp://{ip}:{Environment.GetEnvironmentVariable("EASICAMERA_CAMERA_FTP_PORT") ?? "21"}", userName, password);
                var folders = client.ListDirectories(Sc08Directory);
                foreach (var folder in folders)
                {
                    foreach (var fileStr in client.LisFiles(Sc08Directory + "/" + folder))
                    {
                        var remoteFileName = Sc08Directory + "/" + folder + "/" + fileStr;
                        // Parsing runs before the extension check, so a name that is too short or
                        // not numeric throws even without a dot and ends the whole run.
                        var time = GetCreateTimeFromFileName(fileStr);
                        var filePath = Path.Combine(EC.Path.ParentPhotoesFolder, time.ToString("yyyy-MM-dd"));
                        // The last dot is searched for in the full remote path, and the extension
                        // keeps its dot, e.g. ".jpg".
                        var index = remoteFileName.LastIndexOf('.');
                        if (index < 0) continue;
                        var fileExt = remoteFileName.Substring(index);
                        // e.g. 15:04:05 on 3 May gives "05-03-15-04-05_<mac>.jpg".
                        var fileName = time.ToString("MM-dd-HH-mm-ss") + "_" + mac.Replace(":", "") + fileExt;
                        var localName = Path.Combine(filePath, fileName);
                        // A local copy of the same size counts as already downloaded: nothing is
                        // fetched, but the remote original may still be aged out. A different size
                        // deletes the local file so it is fetched again.
                        if (File.Exists(localName))
                        {
                            if (client.GetFileSize(remoteFileName) == new FileInfo(localName).Length)
                            {
                                DeleteOutDateFiles(client, remoteFileName, time);
                                continue;
                            }

                            FileHelper.TryDeleteLocalFile(localName);
                        }

                        if (!Directory.Exists(filePath))
                        {
                            Directory.CreateDirectory(filePath);
                        }

                        // A remote file is deleted only once a same-size local copy exists or this
                        // download succeeded; a failed download leaves it for the next run.
                        if (client.TryDownloadFile(remoteFileName, localName))
                        {
                            // The write time is set from the name, so local dates match the photo
                            // and not the moment of download.
                            File.SetLastWriteTime(localName, time);
                            DeleteOutDateFiles(client, remoteFileName, time);
                        }
                    }
                }

                // Runs after all downloads, so folders emptied by age-based deletes in this pass
                // are removed in the same call.
                DeleteEmptyDirectories(client, folders);
                Log.Info("完成下载无线展台文件，展台mac为" + mac + "，ip为" + ip);
                return FtpResult.Success;
            }
            catch (WebException ex)
            {
                Log.Error("下载无线展台文件出错，展台mac为" + mac + "，ip为" + ip, ex);
                return FtpResult.WebError;
            }
            catch (IOException ex)
            {
                Log.Error("下载无线展台文件出错，展台mac为" + mac + "，ip为" + ip, ex);
                return FtpResult.DiskError;
            }
            catch (Exception ex)
            {
                Log.Error("下载无线展台文件出错，展台mac为" + mac + "，ip为" + ip, ex);
                return FtpResult.UnknownError;
            }
        }

        private static void DeleteOutDateFiles(FtpClient client, string remoteFileName, DateTime lastModifyDateTime)
        {
            try
            {
                // A file stamped 1 April is deleted once the current time passes 1 April plus 30
                // days. Errors are logged and swallowed, so one failed delete does not stop the
                // caller's loop.
                if (lastModifyDateTime.AddDays(OutDateDays) < DateTime.Now)
                {
                    client.DeleteFile(remoteFileName);
                }
            }
            catch (Exception ex)
            {
                Log.Error("删除过时文件" + remoteFileName + "出错", ex);
            }
        }

        private static void DeleteEmptyDirectories(FtpClient client, string[] directories)
        {
            // The try wraps the whole loop, so the first failure skips the remaining folders.
            try
            {
                foreach (var directory in directories)
                {
                    if (client.LisFiles(Sc08Directory + "/" + directory).Any()) continue;
                    client.RemoveDirectory(Sc08Directory + "/" + directory);
                }
            }
            catch (Exception ex)
            {
                Log.Error("删除空文件夹出错", ex);
            }
        }

        /// <summary>
        /// Reads fixed positions: characters 0–5 as yyMMdd and 10–15 as HHmmss, ignoring 6–9. For
        /// example, a name starting "230503" with "150405" at position 10 gives 2023-05-03
        /// 15:04:05. Names shorter than 16 characters or invalid dates throw
        /// ArgumentOutOfRangeException, and non-digits throw FormatException.
        /// </summary>
        private static DateTime GetCreateTimeFromFileName(string fileName)
        {
            var year = "20" + fileName.Substring(0, 2);
            var month = fileName.Substring(2, 2);
            var day = fileName.Substring(4, 2);
            var hour = fileName.Substring(10, 2);
            var minute = fileName.Substring(12, 2);
            var second = fileName.Substring(14, 2);
            return new DateTime(int.Parse(year), int.Parse(month), int.Parse(day), int.Parse(hour), int.Parse(minute),
                int.Parse(second));
        }

    }
}
