/*
 * A resource dictionary that discards everything merged into it. The constructor replaces the
 * private merged-dictionaries field with a collection whose InsertItem does nothing, so Add calls
 * and MergedDictionaries entries from XAML are silently ignored. If the field is not found, the ?.
 * leaves normal merging in place.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;

namespace EasiCamera.Shell.Resources
{
    public partial class DesignTimeResource : ResourceDictionary
    {
        private readonly ObservableCollection<ResourceDictionary> _noopMergedDictionaries = new NoopObservableCollection<ResourceDictionary>();

        public DesignTimeResource()
        {
            typeof(ResourceDictionary).GetField("_mergedDictionaries", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(this, _noopMergedDictionaries);
        }

        private class NoopObservableCollection<T> : ObservableCollection<T>
        {
            protected override void InsertItem(int index, T item)
            {
            }
        }
    }
}
