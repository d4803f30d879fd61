/*
 * Routes picture commands for an SC07 camera between two zoom mechanisms: an Sc07RoamManager that
 * drives the camera's optical zoom and pan/tilt, and an Sc07BoardVisualRegionCalculator that
 * scales the board view. Attach builds both helpers, subscribes to resolution changes and switches
 * gestures to optical zoom. Detach unsubscribes and drops both helpers, so every other member
 * needs Attach to have run first. Zooming in uses the view scale before the optical zoom, and
 * zooming out undoes the optical zoom before the view scale.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;

namespace EasiCamera.Business
{
    public class Sc07PictureOperateController : IPictureOperateController
    {
        /// <summary>
        /// Single shared instance; Attach and Detach rebuild its helpers in place.
        /// </summary>
        public static readonly IPictureOperateController Instance = new Sc07PictureOperateController();

        public Sc07RoamManager RoamManager { get; private set; }

        public Sc07BoardVisualRegionCalculator RegionCalculator { get; set; }

        private Rect _currentResolution;

        public void Attach(FrameworkElement associateElement)
        {
            RoamManager = new Sc07RoamManager();
            _currentResolution = CreateResolutionRect();
            RegionCalculator = CreateNewRegionCalculator();
            EC.CameraApi.ResolutionSwitched += CameraApi_ResolutionSwitched;
            GestureModeController.SwitchGestureMode(GestureModeType.OpticalZoom);

        }

        /// <summary>
        /// On a resolution switch the existing calculator is refreshed with the new frame size and
        /// the slide's current rotation instead of being replaced.
        /// </summary>
        private void CameraApi_ResolutionSwitched(object sender, ValueChangeEventArgs<CamResolution> e)
        {
            _currentResolution = CreateResolutionRect();
            RegionCalculator.RefreshRegionCalculator(_currentResolution, ((TransformSlide)EC.BoardApi.CurrentSlide).RotateAngle);
        }

        private Rect CreateResolutionRect()
        {
            return new Rect(0, 0,
                EC.CameraApi.DeviceViewModel.MainPreViewElement.Resolution.Width,
                EC.CameraApi.DeviceViewModel.MainPreViewElement.Resolution.Height);
        }

        private Sc07BoardVisualRegionCalculator CreateNewRegionCalculator()
        {
            return new Sc07BoardVisualRegionCalculator(new Rect(EC.BoardApi.Board.RenderSize), new Rect(EC.BoardApi.CurrentSlide.RenderSize), 
                CreateResolutionRect(), ((TransformSlide)EC.BoardApi.CurrentSlide).RotateAngle);
        }

        public void Detach()
        {
            EC.CameraApi.ResolutionSwitched -= CameraApi_ResolutionSwitched;
            RoamManager = null;
            RegionCalculator = null;
        }

        public bool CanRotate()
        {
            return true;
        }

        public bool CanZoomIn()
        {
            // Zoom is possible while either mechanism has room, matching ZoomIn and ZoomOut, which
            // fall through from one to the other.
            return RegionCalculator.CanZoomIn || RoamManager.CanZoomIn;
        }

        public bool CanZoomOut()
        {
            return RegionCalculator.CanZoomOut || RoamManager.CanZoomOut;
        }

        /// <summary>
        /// The slide turns before the helpers run, so the roam manager's direction mapping already
        /// reads the new rotation angle.
        /// </summary>
        public void RotateClockwise()
        {
            (EC.BoardApi.CurrentSlide as TransformSlide)?.RotateClockwise();
            RoamManager.Rotate();
            RegionCalculator.Rotate();
        }

        public void RotateCounterClockwise()
        {
            (EC.BoardApi.CurrentSlide as TransformSlide)?.RotateCounterClockwise();
            RoamManager.Rotate();
            RegionCalculator.Rotate();
        }

        public void SizeUniform()
        {
            RoamManager.ResetToUniform();
            RegionCalculator.ResetToUniform();
        }

        public void ZoomIn()
        {
            // The view is scaled by 1.3 first; the camera's optical zoom is used only once the
            // calculator reports it can't zoom in further.
            if (RegionCalculator.CanZoomIn)
            {
                RegionCalculator.Zoom(1.3);

            }
            else
            {
                var camera = EC.CameraApi.DeviceViewModel.MainPreViewElement?.CameraInstance;

                if (camera != null)
                {
                    // Integer division moves to the next multiple of 50 above the current scale:
                    // 120 gives 120/50=2, then 2*50+50=150, and 100 also gives 150.
                    // ZoomToTaretRatio clamps the result to the camera's range.
                    var delta = (camera.CurrentZoomScale / 50) * 50 + 50;
                    RoamManager.ZoomToTaretRatio(delta);
                }
            }
        }

        public void ZoomOut()
        {
            // Reverse order of ZoomIn: optical zoom is undone before the view shrinks, so the two
            // mechanisms unwind like a stack.
            if (RoamManager.CanZoomOut)
            {
                var camera = EC.CameraApi.DeviceViewModel.MainPreViewElement?.CameraInstance;

                if (camera != null)
                {
                    // Rounds up to a multiple of 50 and steps one down: 120 gives ceil(2.4)=3, so
                    // 150-50=100; 100 gives ceil(2)=2, so 100-50=50.
                    var standardValue = (int) Math.Ceiling((camera.CurrentZoomScale / 50.0)) * 50;
                    var delta = standardValue - 50;
                    RoamManager.ZoomToTaretRatio(delta);
                }
            }
            else
            {
                // 1/1.3 reverses one ZoomIn step of the calculator.
                RegionCalculator.Zoom(1/1.3);
            }
        }
    }
}
