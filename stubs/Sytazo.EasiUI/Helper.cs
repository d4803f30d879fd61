// Stand-in for the maker's EasiUI visual tree helper (Sytazo.EasiUI.Helper): only the members EasiCamera calls.
using System.Windows;
using System.Windows.Media;

namespace Sytazo.EasiUI.Helper
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The first descendant of the type in the visual tree, depth first, or null. Each element's
        /// template is applied before its children are read, so a control's parts are found before layout.
        /// </summary>
        public static T VisualDescendant<T>(this DependencyObject element) where T : DependencyObject
        {
            (element as FrameworkElement)?.ApplyTemplate();
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var found = child as T ?? VisualDescendant<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
