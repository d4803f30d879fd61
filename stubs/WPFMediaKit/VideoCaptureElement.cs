// Stand-in for the maker's modified WPFMediaKit (camera capture over DirectShow): only the members EasiCamera calls; it opens no camera and shows no video.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using DirectShowLib;
using WPFMediaKit.DirectShow.MediaPlayers;

namespace WPFMediaKit.DirectShow.Controls
{
    /// <summary>
    /// The camera preview element. Property values are kept here; with no camera they reach no
    /// device, and HasVideo stays false.
    /// </summary>
    public class VideoCaptureElement : FrameworkElement
    {
        private readonly Dictionary<Enum, int> _values = new Dictionary<Enum, int>();

        public VideoCaptureElement()
        {
            VideoImage = new Image { Source = D3DImage };
        }

        public bool HasVideo { get; protected set; }

        /// <summary>
        /// A still picture can be taken only from a camera that shows video.
        /// </summary>
        public bool CanCaptureStillImage => HasVideo;

        /// <summary>
        /// Asks the camera for a still picture; with no camera there is none.
        /// </summary>
        public System.Threading.Tasks.Task CaptureStillImageAsync() => System.Threading.Tasks.Task.CompletedTask;

        /// <summary>
        /// Stops the capture; no camera runs here.
        /// </summary>
        public void Stop()
        {
            HasVideo = false;
        }

        /// <summary>
        /// The device path of the camera to capture from.
        /// </summary>
        public string VideoCaptureSource { get; set; }

        public int DesiredPixelWidth { get; set; }

        public int DesiredPixelHeight { get; set; }

        public int FPS { get; set; }

        public bool UseYuv { get; set; }

        public System.Windows.Media.Stretch Stretch { get; set; } = System.Windows.Media.Stretch.Uniform;

        /// <summary>
        /// Starts the capture: there is video while VideoCaptureSource is one of the cameras
        /// plugged in (MultimediaUtil), though no frame is drawn.
        /// </summary>
        public void Play()
        {
            HasVideo = Array.Exists(MultimediaUtil.PhysicsVideoInputDevices, d => d.DevicePath == VideoCaptureSource);
        }

        /// <summary>
        /// Holds the last frame; the capture keeps its source.
        /// </summary>
        public void Pause()
        {
        }

        /// <summary>
        /// The camera controls (zoom, pan, tilt, focus, exposure) work as the image properties below.
        /// </summary>
        public void SetCameraControlParameter(CameraControlProperty property, int value) => _values[property] = value;

        public void SetAutoCameraControlParameter(CameraControlProperty property) => _values.Remove(property);

        public void GetCameraControlParameterAsync(CameraControlProperty property, Action<int> callback) => callback(Value(property));

        public void GetCameraControlRangeParameterAsync(CameraControlProperty property, Action<CameraControlRangeParameter> callback) => callback(null);

        /// <summary>
        /// The surface the camera's frames are drawn on; it stays empty here.
        /// </summary>
        protected D3DImage D3DImage { get; } = new D3DImage();

        /// <summary>
        /// The image that shows D3DImage.
        /// </summary>
        protected Image VideoImage { get; }

        protected VideoCapturePlayer VideoCapturePlayer { get; } = new VideoCapturePlayer();

        public bool EnableDenoise { get; set; }

        public bool EnableSampleGrabbing { get; set; }

        public bool IgnoreFirstTenFrames { get; set; }

        public bool UseTrapezoidAdjust { get; set; }

        public string TrapezoidTablePath { get; set; }

        public int TrapezoidOutputWidth { get; set; }

        public int TrapezoidOutputHeight { get; set; }

        public void SetVideoProcAmpParameter(VideoProcAmpProperty property, int value,
            InputValueType inputValueType = InputValueType.Manual)
        {
            _values[property] = value;
        }

        /// <summary>
        /// Hands the property back to the camera's automatic control.
        /// </summary>
        public void SetAutoVideoProcAmpParameter(VideoProcAmpProperty property)
        {
            _values.Remove(property);
        }

        /// <summary>
        /// Calls back with the value last set, or 0.
        /// </summary>
        public void GetVideoProcAmpParameterAsync(VideoProcAmpProperty property, Action<int> callback)
        {
            callback(Value(property));
        }

        /// <summary>
        /// Calls back with null: no camera reports a range.
        /// </summary>
        public void GetVideoProcAmpRangeParameterAsync(VideoProcAmpProperty property, Action<CameraControlRangeParameter> callback)
        {
            callback(null);
        }

        private int Value(Enum property)
        {
            _values.TryGetValue(property, out var value);
            return value;
        }
    }
}
