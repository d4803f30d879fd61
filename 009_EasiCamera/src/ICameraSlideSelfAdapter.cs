namespace EasiCamera
{
    /// <summary>
    /// 摄像头切换页面进行相应操作
    /// </summary>
    public interface ICameraSlideSelfAdapter    
    {
        /// <summary>
        /// 是否需要恢复功能状态，实现自此接口的类根据实际需求去判断
        /// </summary>
        bool NeedRecovery { get; }
    }
}
