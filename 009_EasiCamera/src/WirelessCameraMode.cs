namespace EasiCamera
{
    /// <summary>
    /// The mode a wireless camera reports (byte 15 of its DV state, byte 8 of a mode switch), kept
    /// in <see cref="GeneralCameraInfo.Mode"/>. The first five are <see cref="CameraMode"/>'s, with
    /// its numbers; the camera's numbers for the others are not in this code.
    /// </summary>
    public enum WirelessCameraMode
    {
        Live = 0,
        Photo = 1,
        Record = 2,
        Usb = 3,
        WirelessTeacherMode = 4,
        PC,
        FourK,
        WifiCamera,
        WifiCameraVersion1,
        VGA,
        Jpeg,
        Camera,
        ScreenShare,
    }
}
