using System.Windows;
using System.Windows.Media;

namespace EasiCamera.Util
{
    public static class VisualHelper
    {
        /// <summary>
        /// The first descendant of type <typeparamref name="T"/> in the visual tree, depth first, or
        /// null.
        /// </summary>
        public static T FindVisualDescendant<T>(this DependencyObject element) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var found = child as T ?? child.FindVisualDescendant<T>();
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
