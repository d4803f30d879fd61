/*
 * Sidebar item that switches the sidebar to Export. It starts disabled. Outside presentation mode,
 * changes to slides or images enable it when at least one image exists. It hides while a contrast
 * view session is open.
 */
using Sytazo.Paint.Framework;
using System.Collections.Specialized;
using System.Windows;

namespace EasiCamera.UI {
    public class SaveImageDisplayToolBarItem : SidebarToolBarItem {

        public SaveImageDisplayToolBarItem() : base(false, ItemType.IconText) {

            SidebarStatus = SidebarStatus.Hidden | SidebarStatus.Normal;
            SortHint = 221;

            FunctionModule = FunctionModule.ContrastView
                | FunctionModule.MainWindow
                | FunctionModule.ImageEnhance;

            IsVerticalLayoutOriention = false;

            // The item stays disabled until either collection changes.
            IsEnabled = false;
            EC.BoardApi.Slides.CollectionChanged += Slides_CollectionChanged;
            EC.ImageApi.ImagesViewModel.Images.CollectionChanged += Images_CollectionChanged;
        }

        /// <summary>
        /// In presentation mode the state is left unchanged.
        /// </summary>
        private void Images_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (EC.BoardApi.CurrentFunctionModule != FunctionModule.Presentation)
                IsEnabled = EC.ImageApi.ImagesViewModel.Images.Count > 0;
        }

        /// <summary>
        /// Slide changes re-check the image count, not the slide count: 5 slides with 0 images stay
        /// disabled.
        /// </summary>
        private void Slides_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (EC.BoardApi.CurrentFunctionModule != FunctionModule.Presentation)
                IsEnabled = EC.ImageApi.ImagesViewModel.Images.Count > 0;
        }

        public override bool IsShowUiItem(FunctionModule functionModule) {
            // A missing contrast view service counts as no session.
            return base.IsShowUiItem(functionModule) && (EC.ContrastViewService == null
                || EC.ContrastViewService.CurrentSession == null);
        }

        protected override void OnNormalClick(object sender, RoutedEventArgs e) {
            base.OnNormalClick(sender, e);
            EC.BoardApi.CurrentSidebarStatus = SidebarStatus.Export; 
        }
    }
}
