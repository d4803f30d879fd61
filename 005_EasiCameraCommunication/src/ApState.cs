namespace EasiCamera.Communication
{
    /// <summary>
    /// 摄像头AP连接状态
    /// </summary>
    public enum ApState
    {
        /// <summary>
        /// 关闭
        /// </summary>
        OFF = 0,

        /// <summary>
        /// 开启
        /// </summary>
        ON = 1,

        /// <summary>
        /// 小板未返回连接状态
        /// </summary>
        NO = 2,

        /// <summary>
        /// 连接错误
        /// </summary>
        ERROR =3,
    }
}
