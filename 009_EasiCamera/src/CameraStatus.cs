/*
 * Backed by uint because Occupied's value exceeds int.MaxValue; Normal follows Unknow as 1.
 */
namespace EasiCamera
{
    public enum CameraStatus : uint
    {
        Unknow = 0,
        Normal,
        Occupied = 0x800705AA,
    }
}
