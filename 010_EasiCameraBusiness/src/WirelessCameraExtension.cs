/*
 * Defines an attached string property holding a wireless camera's Ip. SlideHelper sets it on
 * camera slides after insertion, so GetIp can later tell which camera a slide shows.
 */
using System.Windows;

namespace EasiCamera.Business
{
    public static class WirelessCameraExtension
    {
        public static readonly DependencyProperty IpProperty =
            DependencyProperty.RegisterAttached("Ip", typeof(string), typeof(WirelessCameraExtension));

        public static void SetIp(DependencyObject element, string value)
        {
            element.SetValue(IpProperty, value);
        }
        public static string GetIp(this DependencyObject element)
        {
            return (string)element.GetValue(IpProperty);
        }
    }
}
