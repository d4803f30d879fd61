namespace EasiCamera 
{
	/// <summary>
	/// The order is significant because the members take implicit values starting at 0. New states
	/// should go at the end.
	/// </summary>
	public enum CheckingProgress 
	{
        /// <summary>
        /// 自动检查更新中
        /// </summary>
        IsChecking = 0,

        /// <summary>
        /// 更新失败
        /// </summary>
        BadNetwrok,

        /// <summary>
        /// 当前是最新版本
        /// </summary>
        IsNewest ,

        /// <summary>
        /// 有可更新的版本，未检查是否有更新包
        /// </summary>
        UpdateChecked ,

        /// <summary>
        /// 有可更新的版本，从版本库获取到更新包
        /// </summary>
        UpdateCheckedFromOfficial ,

        /// <summary>
        /// 有可更新的版本，检查到更新包
        /// </summary>
        UpdateReady ,
    }

    /// <summary>
    /// This tracks the lifecycle of a check, while CheckingProgress above tracks what the check
    /// found.
    /// </summary>
    public enum CheckingStatus 
    {
        NotStart = 0,
        Ready,
        Running,
        Completed,
    }
}
