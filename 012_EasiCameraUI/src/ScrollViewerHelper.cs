/*
 * Provides an attached CanContentScroll property, default true, that is copied onto the
 * ScrollViewer that VisualHelper.FindVisualDescendant finds below the element. The callback does
 * not set the value at once: it only subscribes to IsVisibleChanged.
 * FrameworkElement_IsVisibleChanged then reads the current attached value and applies it each time
 * the visibility changes.
 */
using System.Windows;
using System.Windows.Controls;
using EasiCamera.Util;

namespace EasiCamera.UI
{
    /// <summary>
    /// 用于WPF ScrollViewer滚动容器的帮助类
    /// </summary>
    public static class ScrollViewerHelper
    {
        /// <summary>
        /// 是否可以滚动场景值
        /// </summary>
        public static readonly DependencyProperty CanContentScrollProperty
            = DependencyProperty.RegisterAttached("CanContentScroll", typeof(bool), typeof(ScrollViewerHelper),
                new PropertyMetadata(true, CanContentScrollPropertyChangedCallback));

        private static void CanContentScrollPropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            var element = dependencyObject as FrameworkElement;
            if (element != null)
            {
                // WPF calls this callback only when the effective value differs from the default.
                // Elements that never set the property to false therefore get no handler, and
                // their ScrollViewer keeps its own setting.
                element.IsVisibleChanged += FrameworkElement_IsVisibleChanged;
            }
        }

        private static void FrameworkElement_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var fe = sender as FrameworkElement;

            var scrollViewer = VisualHelper.FindVisualDescendant<ScrollViewer>(fe);
            if (scrollViewer != null)
            {
                scrollViewer.CanContentScroll = GetCanContentScroll(fe);
            }
        }


        public static void SetCanContentScroll(DependencyObject element, bool value)
        {
            element.SetValue(CanContentScrollProperty, value);
        }

        public static bool GetCanContentScroll(DependencyObject element)
        {
            return (bool)element.GetValue(CanContentScrollProperty);
        }
    }
}
