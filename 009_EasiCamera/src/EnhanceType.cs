namespace EasiCamera
{
    /// <summary>
    /// 图像增强方向
    /// </summary>
    public enum EnhanceType
    {
        /// <summary>
        /// 打印纸
        /// </summary>
        PrintPaper,

        /// <summary>
        /// 彩图
        /// </summary>
        ColorPhoto,

        /// <summary>
        /// 名片
        /// </summary>
        BusinessCard,

        /// <summary>
        /// 白板
        /// </summary>
        Whiteboard,
    }
}
