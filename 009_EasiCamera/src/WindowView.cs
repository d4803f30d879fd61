/*
 * View identifier with a single member, CameraView at 0.
 */
namespace EasiCamera
{
    public enum WindowView
    {
        CameraView = 0
    }
}
