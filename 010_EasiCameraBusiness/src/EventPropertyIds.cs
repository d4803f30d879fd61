namespace EasiCamera.Business
{
    /// <summary>
    /// Names of properties recorded with usage events; each value is the recorded key itself, so
    /// editing a string changes the key.
    /// </summary>
    public static class EventPropertyIds
    {
        /// <summary>
        /// 应用程序版本号
        /// </summary>
        public const string AppVersion = "AppVersion";
        /// <summary>
        /// 主显示器分辨率
        /// </summary>
        public const string SysResolution = "SysResolution";
    }
}
