/*
 * Toolbar item that enters contrast view. It starts disabled, and two collection events can enable
 * it: any wireless camera being present, or, when there are none, more than three slides. It hides
 * itself while a contrast view session is open.
 */
using Sytazo.Paint.Framework;
using System;
using System.Collections.Specialized;
using System.Windows;

namespace EasiCamera.UI {
    public class ContrastViewDisplayToolBarItem : SidebarToolBarItem {
        public ContrastViewDisplayToolBarItem():base(false, ItemType.Icon) {
            SidebarStatus = SidebarStatus.Hidden | SidebarStatus.Normal;
            SortHint = 201;

            IsVerticalLayoutOriention = false;

            FunctionModule = FunctionModule.ContrastView
                | FunctionModule.MainWindow
                | FunctionModule.ImageEnhance;
            IsEnabled = false;
            EC.BoardApi.Slides.CollectionChanged += Slides_CollectionChanged;
            EC.CameraApi.DeviceViewModel.WirelessCameras.CollectionChanged += WirelessCamerasOnCollectionChanged;
        }

        /// <summary>
        /// Outside presentation mode, any wireless camera enables the item. In presentation mode
        /// the current state is kept.
        /// </summary>
        private void WirelessCamerasOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (EC.BoardApi.CurrentFunctionModule != FunctionModule.Presentation)
                IsEnabled = EC.CameraApi.DeviceViewModel.WirelessCameras.Count > 0;
        }

        private void Slides_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // Slide changes matter only when there are no wireless cameras: 4 slides enable the
            // item and 3 disable it.
            if (EC.BoardApi.CurrentFunctionModule != FunctionModule.Presentation)
                if(EC.CameraApi.DeviceViewModel.WirelessCameras.Count <= 0)
                IsEnabled = EC.BoardApi.SlideCount > 3;
        }

        public override bool IsShowUiItem(FunctionModule functionModule) {
            // The item shows only when the base allows it and no session is open. A missing
            // service counts as no session.
            return base.IsShowUiItem(functionModule) 
                && (EC.ContrastViewService == null
                || EC.ContrastViewService.CurrentSession == null);
        }

        protected override void OnNormalClick(object sender, RoutedEventArgs e) {
            base.OnNormalClick(sender, e);
            EC.EventReporter.ReportEvent("tb_contrastView");
            EC.ContrastViewService?.Enter();
        }
    }
}
