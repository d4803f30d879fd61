/*
 * Outcome of a file save; Unknow is 0 and is therefore the default value.
 */
namespace EasiCamera
{
    public enum FileSaveResult
    {
        Unknow,

        Success,

        Fail,

        AlreadyExist,
    }
}
