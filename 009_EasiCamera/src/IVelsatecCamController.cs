namespace EasiCamera
{
    /// <summary>
    /// 幻盾摄像头操作
    /// </summary>
    public interface IVelsatecCamController
    {
        /// <summary>
        /// This LED state is the same one exposed by IHidComponent.IsLedOn.
        /// </summary>
        bool IsLedOn { get; set; }

        /// <summary>
        /// 补光等级，在线设置0 ~ 5之间有效
        /// </summary>
        int LedLevel { get; set; }

        /// <summary>
        /// Mcu版本
        /// </summary>
        string McuVersion { get; set; }

        /// <summary>
        /// 触屏按键固件版本
        /// </summary>
        string TouchKeyVersion { get; }
    }
}
