/*
 * Exposes an element's horizontal scale factor through GetScaleX.
 */
namespace EasiCamera
{
    public interface IScaleElement
    {
        double GetScaleX();
    }
}
