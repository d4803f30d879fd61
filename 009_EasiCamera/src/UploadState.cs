/*
 * Upload states; NotStarting is 0, which makes it the default before any upload.
 */
namespace EasiCamera
{
    public enum UploadState
    { 
        NotStarting,

        Uploading,

        UploadSuccess,

        UploadFailed,
    }
}
