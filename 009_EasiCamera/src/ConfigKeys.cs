namespace EasiCamera
{
    /// <summary>
    /// 配置键值表
    /// </summary>
    class ConfigKeys
    {
        /// <summary>
        /// 上次打开的摄像头名称
        /// </summary>
        public const string LastCamera = "LastCam";

        /// <summary>
        /// 上次使用的分辨率，格式123*123
        /// </summary>
        public const string LastResolution = "LastRes";

        /// <summary>
        /// 上一次使用的摄像头旋转角度
        /// </summary>
        public const string LastCamRotation = "LastCamRotation";
    }
}
