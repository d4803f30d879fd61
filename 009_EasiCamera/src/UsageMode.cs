namespace EasiCamera
{
    /// <summary>
    /// NoMode is 0, so a default value means no mode has been chosen.
    /// </summary>
    public enum UsageMode
    {
        NoMode,
        
        /// <summary>
        /// 动态, 视频模式
        /// </summary>
        DynamicMode,

        /// <summary>
        /// 文本模式
        /// </summary>
        TextMode,

        /// <summary>
        /// 拍照模式(老视频模式)
        /// </summary>
        PhotoMode,
        Document,
        OnlyStorage,
        PreviewAndStorage,
    }
}
