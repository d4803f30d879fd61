/*
 * Zoom, rotate and uniform sizing for a picture bound to one element through Attach and Detach;
 * the Can methods let callers check before acting.
 */
using System.Windows;

namespace EasiCamera
{
    public interface IPictureOperateController
    { 
        void Attach(FrameworkElement associateElement);

        void Detach();

        void RotateClockwise();

        void RotateCounterClockwise();

        void ZoomIn();

        void ZoomOut();

        void SizeUniform();

        bool CanZoomIn();

        bool CanZoomOut();

        bool CanRotate();
    }
}
