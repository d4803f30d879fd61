namespace EasiCamera.Web
{
    /// <summary>
    /// The "code" of a cloud reply; 0 means the request succeeded, other values are passed through
    /// as they come.
    /// </summary>
    public enum CloudResponseCode
    {
        Success = 0,
    }
}
