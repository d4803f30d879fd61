namespace EasiCamera 
{
    /// <summary>
    /// This is the edition of the app's function set.
    /// </summary>
    public enum ItemType 
    {
        /// <summary>
        /// 通用版本
        /// </summary>
        UniversalItem,

        /// <summary>
        /// 完整功能版本
        /// </summary>
        FullItem,

        /// <summary>
        /// 精简版本
        /// </summary>
        SimpleItem,
        Icon,
        IconText,
        Text,
    }
}
