/*
 * Wraps one VideoCaptureElement as an ICameraController. StartPreview sets the element's source,
 * size, frame rate and YUV flag, plays it, and then asks the camera for its brightness, zoom, pan
 * and tilt ranges; the answers arrive later through callbacks. Brightness, zoom, pan and tilt keep
 * their current values here, and each change is clamped to the last range read before it goes to
 * the element. Pause, Resume and the presenter methods switch IsFreeze, while Replay reuses the
 * arguments saved by the last StartPreview.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DirectShowLib;
using WPFMediaKit;
using WPFMediaKit.DirectShow.Controls;

namespace EasiCamera
{
    /// <summary>
    /// The main preview's camera: drives the capture element it wraps (preview, freeze, image
    /// properties, zoom, pan and tilt).
    /// </summary>
    public class VideoCaptureController : ICameraController
    {
        /// <summary>
        /// Arguments of the last StartPreview, which Replay uses to restart the same stream; _path
        /// stays null until the first StartPreview.
        /// </summary>
        private string _path;
        private int _width;
        private int _height;
        private int _framerate;
        /// <summary>
        /// The last zoom sent to the camera, already clamped; CurrentZoomScale reads it.
        /// </summary>
        private int _zoomScale;

        public VideoCaptureController(VideoCaptureElement camera)
        {
            Camera = camera;
        }

        public VideoCaptureElement Camera { get; }

        /// <summary>
        /// The frame shown now, or null while the camera shows no video. Read on any thread: the
        /// element is rendered on its own dispatcher and the frozen picture handed back.
        /// </summary>
        public BitmapSource CurrentSnap => Camera.Dispatcher.Invoke(() =>
        {
            // An element under one pixel wide or high would give a zero-sized RenderTargetBitmap,
            // so both no video and no layout yield null.
            if (!Camera.HasVideo || Camera.ActualWidth < 1 || Camera.ActualHeight < 1)
            {
                return null;
            }

            var snap = new RenderTargetBitmap((int)Camera.ActualWidth, (int)Camera.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            snap.Render(Camera);
            // Frozen so the bitmap can be used on threads other than the dispatcher's.
            snap.Freeze();
            return (BitmapSource)snap;
        });

        public bool IsFreeze { get; private set; }

        public Stretch Stretch
        {
            get => Camera.Stretch;
            set => Camera.Stretch = value;
        }

        public double CurrentBrightness { get; private set; }

        public double MaxBrightness { get; private set; } = 255;

        public double MinBrightness { get; private set; }

        public int DefaultStepBrightness { get; set; } = 10;

        public bool UseYuv { get; set; }

        public CameraStatus CurrentStatus => Camera.HasVideo ? CameraStatus.Normal : CameraStatus.Unknow;

        /// <summary>
        /// StartPreview sets it from HasVideo right after Play, and Stop clears it.
        /// </summary>
        public bool HasVideoFrame { get; set; }

        /// <summary>
        /// Setting it zooms the camera (within the zoom range).
        /// </summary>
        public int CurrentZoomScale
        {
            get => _zoomScale;
            set => Zoom(value);
        }

        public int MaxZoomScale { get; set; }

        public int MinZoomScale { get; set; }

        public CameraControlRangeParameter PanRangeProperty { get; private set; }

        public CameraControlRangeParameter TiltRangeProperty { get; private set; }

        public int CurrentPanValue { get; private set; }

        public int CurrentTiltValue { get; private set; }

        public void ResetCameraParameters()
        {
            // Brightness, focus and exposure go back to auto and zoom goes to its minimum. The
            // relative Translate moves pan and tilt to 0, clamped to their ranges.
            BrightnessAuto();
            SetAuto();
            Zoom(MinZoomScale);
            Translate(-CurrentPanValue, -CurrentTiltValue, null);
        }

        public void StartPreview(string path, int width, int height, int framerate, bool useYuv)
        {
            _path = path;
            _width = width;
            _height = height;
            _framerate = framerate;
            UseYuv = useYuv;
            Camera.VideoCaptureSource = path;
            Camera.DesiredPixelWidth = width;
            Camera.DesiredPixelHeight = height;
            Camera.FPS = framerate;
            Camera.UseYuv = useYuv;
            Camera.Play();
            IsFreeze = false;
            // Read just after Play, so it reflects the element at that moment.
            HasVideoFrame = Camera.HasVideo;
            // Ranges are requested after Play. Until their callbacks run, brightness keeps 0 to
            // 255, and zoom keeps whatever MinZoomScale and MaxZoomScale hold.
            ReadRanges();
        }

        public void Pause(bool stopPause)
        {
            // true stops the element and false only pauses it; both count as frozen, and Resume
            // plays in either case.
            if (stopPause)
            {
                Camera.Stop();
            }
            else
            {
                Camera.Pause();
            }

            IsFreeze = true;
        }

        public void Resume()
        {
            Camera.Play();
            IsFreeze = false;
        }

        public void Stop()
        {
            Camera.Stop();
            // IsFreeze is left as it was.
            HasVideoFrame = false;
        }

        public void Stop(Visibility visibilityOfElement)
        {
            Stop();
            Camera.Visibility = visibilityOfElement;
        }

        public void Replay()
        {
            // Does nothing before the first StartPreview.
            if (_path != null)
            {
                Stop();
                StartPreview(_path, _width, _height, _framerate, UseYuv);
            }
        }

        /// <summary>
        /// Unfreezes: the preview follows the camera again.
        /// </summary>
        public void ConnectToPresenter()
        {
            Resume();
        }

        /// <summary>
        /// Freezes: the last frame stays on screen.
        /// </summary>
        public void LooseConnectToPresenter()
        {
            Pause(false);
        }

        /// <summary>
        /// Flashes the preview as a photo is taken.
        /// </summary>
        public void ShowCaptureStoryboard()
        {
            Camera.BeginAnimation(UIElement.OpacityProperty, new System.Windows.Media.Animation.DoubleAnimation(0.2, 1, TimeSpan.FromMilliseconds(300)));
        }

        public void LockFocus()
        {
            // Reads the focus the camera has now and writes it back from the callback, so the
            // write comes after the read.
            Camera.GetCameraControlParameterAsync(CameraControlProperty.Focus,
                value => Camera.SetCameraControlParameter(CameraControlProperty.Focus, value));
        }

        public void SetAuto()
        {
            Camera.SetAutoCameraControlParameter(CameraControlProperty.Focus);
            Camera.SetAutoCameraControlParameter(CameraControlProperty.Exposure);
        }

        public void SetToAutoFocus()
        {
            Camera.SetAutoCameraControlParameter(CameraControlProperty.Focus);
        }

        public void BrightnessPlus()
        {
            // E.g. brightness 250, step 10, max 255: min(255, 260) gives 255.
            SetBrightness(Math.Min(MaxBrightness, CurrentBrightness + DefaultStepBrightness));
        }

        public void BrightnessMinus()
        {
            // E.g. brightness 5, step 10, min 0: max(0, -5) gives 0.
            SetBrightness(Math.Max(MinBrightness, CurrentBrightness - DefaultStepBrightness));
        }

        public void BrightnessAuto()
        {
            Camera.SetAutoVideoProcAmpParameter(VideoProcAmpProperty.Brightness);
            // Read again after switching to auto, so later steps start from the camera's value.
            Camera.GetVideoProcAmpParameterAsync(VideoProcAmpProperty.Brightness, value => CurrentBrightness = value);
        }

        public void Zoom(int targetValue)
        {
            // While MinZoomScale and MaxZoomScale are both 0, every request sends 0.
            _zoomScale = Math.Max(MinZoomScale, Math.Min(MaxZoomScale, targetValue));
            Camera.SetCameraControlParameter(CameraControlProperty.Zoom, _zoomScale);
        }

        public void Translate(int panValue, int tiltValue, Action<ValueChangeEventArgs<int>> callBackAction)
        {
            // Only the pan change reaches the callback; tilt is not reported.
            var oldPan = CurrentPanValue;
            // The values are offsets from the current position, e.g. pan 5 plus 10 with range -10
            // to 10 gives 10.
            CurrentPanValue = Clamp(CurrentPanValue + panValue, PanRangeProperty);
            CurrentTiltValue = Clamp(CurrentTiltValue + tiltValue, TiltRangeProperty);
            Camera.SetCameraControlParameter(CameraControlProperty.Pan, CurrentPanValue);
            Camera.SetCameraControlParameter(CameraControlProperty.Tilt, CurrentTiltValue);
            callBackAction?.Invoke(new ValueChangeEventArgs<int>(oldPan, CurrentPanValue));
        }

        private void SetBrightness(double value)
        {
            CurrentBrightness = value;
            // The element takes an int, so a fractional brightness is truncated there, while
            // CurrentBrightness keeps the fraction.
            Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.Brightness, (int)value);
        }

        /// <summary>
        /// Takes the camera's ranges; a camera that reports none keeps the defaults.
        /// </summary>
        private void ReadRanges()
        {
            Camera.GetVideoProcAmpRangeParameterAsync(VideoProcAmpProperty.Brightness, range =>
            {
                // A null range keeps the defaults.
                if (range != null)
                {
                    MinBrightness = range.MinValue;
                    MaxBrightness = range.MaxValue;
                }
            });
            Camera.GetVideoProcAmpParameterAsync(VideoProcAmpProperty.Brightness, value => CurrentBrightness = value);
            Camera.GetCameraControlRangeParameterAsync(CameraControlProperty.Zoom, range =>
            {
                if (range != null)
                {
                    MinZoomScale = range.MinValue;
                    MaxZoomScale = range.MaxValue;
                }
            });
            // A null pan or tilt range is stored as it is, and Clamp then passes the values
            // through unchanged.
            Camera.GetCameraControlRangeParameterAsync(CameraControlProperty.Pan, range => PanRangeProperty = range);
            Camera.GetCameraControlRangeParameterAsync(CameraControlProperty.Tilt, range => TiltRangeProperty = range);
        }

        private static int Clamp(int value, CameraControlRangeParameter range)
        {
            return range == null ? value : Math.Max(range.MinValue, Math.Min(range.MaxValue, value));
        }
    }
}
