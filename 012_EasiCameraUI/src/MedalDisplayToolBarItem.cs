/*
 * Contrast-view toolbar item that toggles the main window's medal list. Whenever the view status
 * becomes Normal, it binds its click-disabled state to the open session's item count. It drops
 * that binding when the view exits.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace EasiCamera.UI {
    public class MedalDisplayToolBarItem : DisplayToolBarItem {
        public MedalDisplayToolBarItem() : base(false, ItemType.IconText){
            SortHint = 122;
            FunctionModule = FunctionModule.ContrastView;
            // The service must exist when this item is constructed, since the subscription
            // dereferences it.
            EC.ContrastViewService.ViewStatusChanged += ContrastViewService_ViewStatusChanged;
        }

        private void ContrastViewService_ViewStatusChanged(object sender, ValueChangeEventArgs<ContrastViewStatus> e) {
            if (e.NewValue == ContrastViewStatus.Normal) {
                var converter = new IntToBoolConverter {
                    IsLessThanParameterDefault = true
                };
                // The binding is built anew each time, so it points at the current session object.
                var binding = new Binding {
                    Path = new PropertyPath("ContrastViewItems.Count"),
                    Source = EC.ContrastViewService.CurrentSession,
                    Converter = converter,
                    ConverterParameter = "1"
                };
                this.SetBinding(IsCanClickDisabledProperty, binding);
            } else if (e.NewValue == ContrastViewStatus.Exited){
                // Removing the binding returns the property to its default value.
                this.ClearValue(IsCanClickDisabledProperty);
                
            }
        }

        protected override void OnNormalClick(object sender, RoutedEventArgs e) {
            base.OnNormalClick(sender, e);
            // Without an open session the click does nothing.
            if (EC.ContrastViewService != null  && EC.ContrastViewService.CurrentSession != null) {
                var mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                var uc = mainWindow.MedalListControl;
                // Any state that is not Visible, including Hidden, becomes Visible.
                uc.Visibility = uc.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }            
        }
    }
}
