/*
 * Keeps one running photo count and shows it as a PhotoCountAdorner on an element.
 * AddPhotoCountAdorner finds or creates the adorner and records it as current. PlusCount and
 * ClearCount update TotalCount and push it to that adorner. RemovePhotoCountAdorner, also called
 * on the element's Unloaded, detaches it. The element's visibility changes adjust the badge's
 * visibility.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace EasiCamera.UI
{
    /// <summary>
    /// PhotoCountAdorner帮助类
    /// </summary>
    internal static class PhotoCountAdornerHelper
    {
        /// <summary>
        /// Maps each created adorner to its element; entries are added when created and removed
        /// when the adorner is removed.
        /// </summary>
        private static readonly Dictionary<PhotoCountAdorner, FrameworkElement> AdornerDictionary = new Dictionary<PhotoCountAdorner, FrameworkElement>(); 

        private static PhotoCountAdorner _photoCountAdorner;

        public static int TotalCount { get; private set; }

        public static void ClearCount()
        {
            SetTotalCount(0);
        }

        public static void PlusCount()
        {
            SetTotalCount(TotalCount + 1);
        }

        /// <summary>
        /// With no current adorner the call returns early, so TotalCount is left unchanged.
        /// </summary>
        private static void SetTotalCount(int totalCount)
        {
            if (_photoCountAdorner == null)
            {
                return;
            }
            TotalCount = totalCount;
            // Marshals to the UI thread, so count changes may be made from other threads.
            Application.Current.Dispatcher.Invoke(() =>
            {
                _photoCountAdorner.PhotoCount = TotalCount;
            });
        }

        /// <summary>
        /// Makes the found or newly created adorner current and shows the existing total on it.
        /// </summary>
        public static void AddPhotoCountAdorner(this FrameworkElement element)
        {
            _photoCountAdorner = GetPhotoCountAdorner(element);
            if (_photoCountAdorner != null)
            {
                _photoCountAdorner.PhotoCount = TotalCount;
            }
        }

        private static void Element_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var photoCountAdorner = GetPhotoCountAdorner(sender as FrameworkElement, true);
            if (photoCountAdorner != null)
            {
                // When the element becomes hidden and the count is above zero, the badge
                // collapses; every other change makes it visible.
                photoCountAdorner.Visibility = (!((bool) e.NewValue)) && TotalCount > 0
                    ? Visibility.Collapsed
                    : Visibility.Visible;
                photoCountAdorner.PhotoCount = TotalCount;
            }
        }

        /// <summary>
        /// Returns the first PhotoCountAdorner already on the element. If there is none and
        /// canBeNull is false, it creates, records and adds one. It returns null when the element
        /// is null or has no adorner layer.
        /// </summary>
        private static PhotoCountAdorner GetPhotoCountAdorner(FrameworkElement element, bool canBeNull = false)
        {
            // 获取adornerLayer
            PhotoCountAdorner photoCountAdorner = null;
            if (element != null)
            {
                var adornerLayer = AdornerLayer.GetAdornerLayer(element);
                if (adornerLayer != null)
                {
                    var adorners = adornerLayer.GetAdorners(element);
                    if (adorners != null)
                    {
                        photoCountAdorner = adorners.FirstOrDefault(x => x is PhotoCountAdorner) as PhotoCountAdorner;
                    }
                   
                    // Only creation hooks the element's events; lookups made from the handlers
                    // pass canBeNull so they never create an adorner.
                    if (photoCountAdorner == null &&
                        !canBeNull)
                    {
                        photoCountAdorner = new PhotoCountAdorner(element);
                        AdornerDictionary.Add(photoCountAdorner, element);
                        adornerLayer.Add(photoCountAdorner);
                        // Removing first prevents a second visibility subscription when an adorner
                        // is recreated for the same element.
                        element.IsVisibleChanged -= Element_IsVisibleChanged;
                        element.IsVisibleChanged += Element_IsVisibleChanged;
                        element.Unloaded += Element_Unloaded;
                    }
                }
            }
            return photoCountAdorner;
        }

        private static void Element_Unloaded(object sender, RoutedEventArgs e)
        {
            RemovePhotoCountAdorner(sender as FrameworkElement);
        }

        /// <summary>
        /// Clears the current adorner, so later count changes are ignored until an adorner is added
        /// again.
        /// </summary>
        public static void RemovePhotoCountAdorner(this FrameworkElement element)
        {
            var photoCountAdorner = GetPhotoCountAdorner(element, true);
            if (photoCountAdorner != null)
            {
                AdornerDictionary.Remove(photoCountAdorner);
                var adornerLayer = AdornerLayer.GetAdornerLayer(element);
                adornerLayer?.Remove(photoCountAdorner);
                _photoCountAdorner = null;
            }
        }
    }
}
