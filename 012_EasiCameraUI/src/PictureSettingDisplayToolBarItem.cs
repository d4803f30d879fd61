/*
 * Toolbar item that shows or hides the image-adjustment popup. While a contrast view is Normal,
 * its click-disabled state follows the session's selected view item. On exit that binding is
 * removed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace EasiCamera.UI {
    public class PictureSettingDisplayToolBarItem : DisplayToolBarItem {
        public PictureSettingDisplayToolBarItem() : base(false, ItemType.IconText){
            SortHint = 131;
            FunctionModule = FunctionModule.ContrastView
                | FunctionModule.MainWindow;

            // The service must exist when this item is constructed, since the subscription
            // dereferences it.
            EC.ContrastViewService.ViewStatusChanged += ContrastViewService_ViewStatusChanged;
        }

        private void ContrastViewService_ViewStatusChanged(object sender, ValueChangeEventArgs<ContrastViewStatus> e) {
            if (e.NewValue == ContrastViewStatus.Normal) {
                
                // The binding is rebuilt on each change to Normal, so its source is the current
                // session.
                var binding = new Binding {
                    Path = new PropertyPath("SelectedViewItem"),
                    Source = EC.ContrastViewService.CurrentSession,
                    Converter = new SelectedContrastViewItemToBoolConverter()
                };
                this.SetBinding(IsCanClickDisabledProperty, binding);
            } else if (e.NewValue == ContrastViewStatus.Exited){
                // Clearing the binding lets the default value apply again.
                this.ClearValue(IsCanClickDisabledProperty);
            }
        }

        protected override void OnNormalClick(object sender, RoutedEventArgs e) {
            base.OnNormalClick(sender, e);
            // If the source is not a framework element, nothing opens and no event is reported.
            if (!(e.OriginalSource is FrameworkElement element)) {
                return;
            }
            
            PopupHelper.ShowOrHideContentPopup(element, typeof(ImageMenu), xOffset: -16);
            EC.EventReporter.ReportEvent("tb_adjustPenel");
        }
    }
}
