using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Paint.Framework;
using WPFMediaKit.DirectShow.Controls;

namespace EasiCamera.UI
{
    /// <summary>
    /// The camera slide's picture: the main preview's capture element, which stays out of the
    /// visual tree, painted through a visual brush at the camera's resolution.
    /// </summary>
    public class CameraVisualBrush : Element
    {
        private readonly VideoCaptureElement _camera;

        public CameraVisualBrush()
        {
            _camera = EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance?.Camera;
            Content = new Rectangle { Fill = new VisualBrush(_camera) { Stretch = Stretch.Fill } };
            SetBinding(WidthProperty, new Binding(nameof(Width)) { Source = _camera, Mode = BindingMode.OneWay });
            SetBinding(HeightProperty, new Binding(nameof(Height)) { Source = _camera, Mode = BindingMode.OneWay });
        }

        /// <summary>
        /// The capture element is outside the visual tree, so it is laid out here at its own size
        /// once StartPreview has given it one.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (_camera != null && !double.IsNaN(_camera.Width) && !double.IsNaN(_camera.Height))
            {
                _camera.Measure(new Size(_camera.Width, _camera.Height));
                _camera.Arrange(new Rect(0, 0, _camera.Width, _camera.Height));
            }

            return base.ArrangeOverride(arrangeBounds);
        }

        /// <summary>
        /// Camera pixels per unit of this element once the slide has fitted it, e.g. 2 for a
        /// 3840-pixel camera shown 1920 wide.
        /// </summary>
        public double ScaleRatio => _camera == null || ActualWidth < 1 ? 1 : _camera.Width / ActualWidth;
    }
}
