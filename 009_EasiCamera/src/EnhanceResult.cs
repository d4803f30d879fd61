namespace EasiCamera
{
    /// <summary>
    /// Negative values are failures and 0 is success. Unknow is -99, so it stands apart from every
    /// defined failure.
    /// </summary>
    public enum EnhanceResult
    {
        Unknow = -99,

        /// <summary>
        /// 内存分配失败
        /// </summary>
        OutOfMemory = -2,

        /// <summary>
        /// 获取图片失败或无效
        /// </summary>
        InvalidImage = -1,

        Success = 0,
    }
}
