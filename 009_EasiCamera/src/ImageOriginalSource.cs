namespace EasiCamera
{
    /// <summary>
    /// 图像来源
    /// </summary>
    public enum ImageOriginalSource
    {
        /// <summary>
        /// 导入
        /// </summary>
        Import,

        /// <summary>
        /// 增强
        /// </summary>
        Enhance,

        /// <summary>
        /// 截图
        /// </summary>
        Capture,

        /// <summary>
        /// 投屏
        /// </summary>
         VelsatecLink,

        /// <summary>
        /// 视频
        /// </summary>
        Video,
    }
}
