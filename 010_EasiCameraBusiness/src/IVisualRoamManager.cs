/*
 * Declares zooming, rotating and resetting a view, with flags saying whether further zooming in or
 * out is possible.
 */
namespace EasiCamera.Business
{
    public interface IVisualRoamManager
    {
        bool CanZoomIn { get; }
        bool CanZoomOut { get; }

        void Zoom(double scaleRatio);
        void Rotate();
        void ResetToUniform();
    }
}
