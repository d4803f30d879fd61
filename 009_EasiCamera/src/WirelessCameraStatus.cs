/*
 * Wireless camera connectivity, with Offline as the zero default and Online as 1.
 */
namespace EasiCamera
{
    public enum WirelessCameraStatus
    {
        Offline = 0,
        Online = 1
    }
}
