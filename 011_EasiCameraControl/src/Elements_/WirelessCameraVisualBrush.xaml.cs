/*
 * Shows a wireless camera's live image by laying out a camera element at a chosen resolution and
 * painting a visual brush with its Image's source. Double taps and double clicks become focus
 * commands sent through the wireless camera service. The camera comes from the first constructor
 * or from InsertCameraAndRefresh. Refresh sizes this element to match the camera, and Play, Pause
 * and Close forward to the camera only when one is set.
 */
using Sytazo.Paint.Framework;
using EasiCamera.Communication;
using EasiCamera.Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace EasiCamera.Control.Elements_
{
    /// <summary>
    /// WirelessCameraVisualBrush.xaml 的交互逻辑
    /// </summary>
    public partial class WirelessCameraVisualBrush : Element
    {
        /// <summary>
        /// Container points are multiplied by 3.0 (1920 / 640), so a point at X = 100 becomes 300.
        /// </summary>
        private const double Scale = 1920 / 640.0;
        private string _ip;

        public WirelessCameraElement Camera { get; private set; }
        public string Ip => _ip;
        public ImageSource CurrentSnap => Camera?.CurrentImage;
        public bool IsPlaying => Camera?.IsPlaying ?? false;

        public WirelessCameraVisualBrush(WirelessCameraElement wirelessCameraElement)
        {
            InitializeComponent();
            _ip = wirelessCameraElement.Ip;
            Camera = wirelessCameraElement;
        }

        /// <summary>
        /// Camera stays null here until InsertCameraAndRefresh assigns one.
        /// </summary>
        public WirelessCameraVisualBrush(string ip)
        {
            InitializeComponent();
            _ip = ip;
        }

        public void InsertCameraAndRefresh(string ip, int width, int height)
        {
            _ip = ip;
            Camera = new WirelessCameraElement(ip, width, height);
            Refresh(width, height);
        }

        private int _countOfTouchDown;
        private Point _lastTouchDownPoint;
        private int _lastTimeSpan;
        private void OnStylusDown(object sender, StylusDownEventArgs e)
        {
            var point = e.GetPosition(CameraContainerRectangle);
            _countOfTouchDown++;
            // A tap counts as the second of a pair only if it comes within the system double-click
            // time of the previous tap but more than 150 ms after it.
            if (_countOfTouchDown >= 2 && e.Timestamp - _lastTimeSpan <= System.Windows.Forms.SystemInformation.DoubleClickTime && e.Timestamp - _lastTimeSpan > 150)
            {
                if (MathUtility.PixelDistance(point, _lastTouchDownPoint) < 30)
                    SendFocusCommand(point);
                // The count resets to 1 so this tap can start the next pair.
                _countOfTouchDown = 1;
            }
            _lastTimeSpan = e.Timestamp;
            _lastTouchDownPoint = point;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse events raised from stylus input are skipped because OnStylusDown already
            // handles those taps.
            if (e.StylusDevice == null)
                if (e.ClickCount == 2)
                    SendFocusCommand(e.GetPosition(CameraContainerRectangle));
        }

        private void SendFocusCommand(Point point)
        {
            // The point is mirrored against 3840 x 2160: for a point at (100, 50), the focus point
            // is (3540, 2010).
            var focusPoint = new Point((3840 - (point.X * Scale)), (2160 - (point.Y * Scale)));
            // Each coordinate is sent as its low byte and then its high byte, so 3540 (0x0DD4)
            // goes out as 0xD4, 0x0D.
            var cmd = new byte[]
            {
                (byte) focusPoint.X,
                (byte) ((short) focusPoint.X >> 8),
                (byte) focusPoint.Y,
                (byte) ((short) focusPoint.Y >> 8)
            };
            EC.WirelessCameraService.TrySendCommand(Camera?.Ip, WirelessTcpCmds.SetFocusPointCmd, cmd);
        }

        private void InitVisualBrush(int slideIndex, int width, int height)
        {
            var size = new Size(width, height);
            // The camera is measured and arranged at the target size before its Image is read, so
            // the brush takes the source at that size.
            Camera.Measure(size);
            Camera.Arrange(new Rect(size));
            Camera.UpdateLayout();
            Camera.SetResolution(width, height);
            var image = Camera.FindVisualDescendant<Image>();
            image.Width = size.Width;
            image.Height = size.Height;
            Width = size.Width;
            Height = size.Height;
            VisualBrush.ImageSource = image.Source;

            // The slide index is -1 when the element is in no listed slide, so adaptation is
            // skipped.
            if (slideIndex >= 0 && EC.BoardApi.Slides.Count > slideIndex && EC.BoardApi.Slides[slideIndex] is TransformSlide slide)
                slide.MakeElementAdaptToSlide(this);
        }

        public void Play()
        {
            Camera?.Play();
        }
        public void Pause()
        {
            Camera?.Pause();
        }
        public void Close()
        {
            Camera?.Close();
            VisualBrush.ImageSource = null;
        }
        /// <summary>
        /// Without arguments, the camera is refreshed at 3840 x 2160.
        /// </summary>
        public void Refresh(int width = 3840, int height = 2160)
        {
            var index = EC.BoardApi.Slides.IndexOf(Slide.GetSlide(this));
            InitVisualBrush(index, width, height);
        }
    }
}

namespace EasiCamera.Control
{
    public enum PlayState
    {
        Unknown = -1,
        Close = 0,
        Stop = 1,
        Play = 2,
        Pause = 3
    }
}
