/*
 * Camera working modes, numbered explicitly from Live = 0 to WirelessTeacherMode = 4.
 */
namespace EasiCamera
{
    public enum CameraMode
    {
        Live = 0,

        Photo = 1,

        Record = 2,

        Usb = 3,
        WirelessTeacherMode = 4,
    }
}
