namespace EasiCamera
{
    /// <summary>
    /// The explicit numbers fix each mode's stored or transmitted value. Reordering the members
    /// must not change them.
    /// </summary>
    public enum CameraMode
    {
        Live = 0,

        Photo = 1,

        Record = 2,

        Usb = 3,
        WirelessTeacherMode = 4,

        /// <summary>
        /// 010's names: the camera shows live on this PC (PC, Camera) or streams live (FourK,
        /// ScreenShare); the other modes keep the picture on the camera.
        /// </summary>
        PC = WirelessTeacherMode,
        Camera = WirelessTeacherMode,
        FourK = Live,
        ScreenShare = Live,
    }
}
