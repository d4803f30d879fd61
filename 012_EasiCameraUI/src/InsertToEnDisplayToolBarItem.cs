/*
 * Sidebar text item that switches the sidebar to the InsertToEn status. It starts disabled, and
 * slide changes outside presentation mode enable it.
 */
using Sytazo.Paint.Framework;
using System.Collections.Specialized;
using System.Windows;

namespace EasiCamera.UI {
    public class InsertToEnDisplayToolBarItem : SidebarToolBarItem {
        public InsertToEnDisplayToolBarItem() : base(true, ItemType.Text) {

            SidebarStatus = SidebarStatus.Hidden | SidebarStatus.Normal;
            SortHint = 211;

            FunctionModule = FunctionModule.MainWindow
                | FunctionModule.ContrastView
                | FunctionModule.ImageEnhance;

            IsVerticalLayoutOriention = false;

            // The item stays disabled until the first change to the slide collection fires.
            IsEnabled = false;
            EC.BoardApi.Slides.CollectionChanged += Slides_CollectionChanged;
        }

        private void Slides_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // With 1 slide the item is disabled and with 2 it is enabled. In presentation mode the
            // state is left as it is.
            if (EC.BoardApi.CurrentFunctionModule != FunctionModule.Presentation)
                IsEnabled = EC.BoardApi.SlideCount > 1;
        }

        protected override void OnNormalClick(object sender, RoutedEventArgs e) {
            base.OnNormalClick(sender, e);
            EC.BoardApi.CurrentSidebarStatus = SidebarStatus.InsertToEn; 
        }
    }
}
