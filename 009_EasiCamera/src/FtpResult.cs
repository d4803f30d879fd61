/*
 * Per-entry outcome carried in IFtpService.ResultsChanged; Success is 0, the default.
 */
namespace EasiCamera
{
    public enum FtpResult
    { 
        Success,

        WebError,

        DiskError,

        UnknownError,
    }
}
