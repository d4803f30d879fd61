/*
 * Adorner that overlays a PhotoCountControl at the adorned element's top-right corner and forwards
 * its PhotoCount into it. It leaves TotalTime at zero, so the base class adds no fade animation.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using EasiCamera.Annotations;

namespace EasiCamera.UI
{
    /// <summary>
    /// 用于定时拍照显示数量
    /// </summary>
    public class PhotoCountAdorner : AnimationAdornerBase
    {
        public static readonly DependencyProperty PhotoCountProperty = DependencyProperty.Register(
            "PhotoCount", typeof (int), typeof (PhotoCountAdorner), new PropertyMetadata(default(int)));

        public int PhotoCount
        {
            get { return (int) GetValue(PhotoCountProperty); }
            set { SetValue(PhotoCountProperty, value); }
        }

        public PhotoCountAdorner([NotNull]FrameworkElement adornedElement) : base(adornedElement)
        {
            var photoCountControl = new PhotoCountControl
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, -12, -12, 0)
            };
            // Binding to this adorner keeps the control's count in step with later PhotoCount
            // changes.
            var binding = new Binding
            {
                Source = this,
                Path = new PropertyPath("PhotoCount")
            };
            photoCountControl.SetBinding(PhotoCountControl.PhotoCountProperty, binding);
            // The -12 right and top margins push the badge half outside the adorned element's
            // corner.
            VisualCollection.Add(photoCountControl);
        }
    }
}
