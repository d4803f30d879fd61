/*
 * Defines event data that reports a checking progress step with an optional download percentage,
 * plus a plain data holder for a resource's name, version, hash, download URL, description and
 * size.
 */
using System.Security;

namespace EasiCamera
{
    public class CheckingEventArgs:System.EventArgs {
        public CheckingProgress Progress { get; set; }
        public int DownLoadPercent { get; set; }
        /// <summary>
        /// The download percentage defaults to 0 when only the progress is given.
        /// </summary>
        public CheckingEventArgs(CheckingProgress progress, int downloadPercent = 0) { Progress = progress; DownLoadPercent = downloadPercent; }
    }
    public class ResourceInfo
    {
        public string Name { get; set; }
        public int Version { get; set; }
        public string Hash { get; set; }
        public string DownloadUrl { get; set; }
        public string Description { get; set; }
        public long Size { get; set; }
    }
}
