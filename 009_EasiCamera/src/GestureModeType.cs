/*
 * Gesture handling mode: Normal is 0 and OpticalZoom is 1.
 */
namespace EasiCamera 
{
    public enum GestureModeType
    {
        Normal = 0,

        OpticalZoom = 1,
    }
}
