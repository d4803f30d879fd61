namespace EasiCamera.UI.Exploer
{
    /// <summary>
    /// Which files the import explorer lists.
    /// </summary>
    public enum FileTypeFilter
    {
        All,
        Image,
        Video
    }

    /// <summary>
    /// How the import explorer orders its files: by time, or grouped by the camera they came from.
    /// </summary>
    public enum FileSortFilter
    {
        Time,
        Source
    }
}
