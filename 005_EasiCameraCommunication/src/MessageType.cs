namespace EasiCamera.Communication
{
    /// <summary>
    /// 消息类型；
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// 心跳信号
        /// </summary>
        HeartBeat = 0,

        /// <summary>
        /// 分辨率状态
        /// </summary>
        Resolusion = 1,

        /// <summary>
        /// 对焦点
        /// </summary>
        FocusPoint = 2,

        /// <summary>
        /// 镜头对焦
        /// </summary>
        Focus = 3,

        /// <summary>
        /// 视频方向
        /// </summary>
        Rotate = 4,

        /// <summary>
        /// 连接状态
        /// </summary>
        WifiState = 5,

        /// <summary>
        /// 电池电量百分比 (1%）
        /// </summary>
        BatteryState = 6,


        /// <summary>
        /// 重启投射屏幕
        /// </summary>
        ScreenProjection,

        /// <summary>
        /// 码率
        /// </summary>
        BitRate,

        /// <summary>
        /// 变焦
        /// </summary>
        Zoom,

        /// <summary>
        /// DV录制状态
        /// </summary>
        DvState,

        /// <summary>
        /// 拍照
        /// </summary>
        Photo = 12,


        /// <summary>
        /// 模式切换
        /// </summary>
        ModeSwitch = 14,
    }
}
