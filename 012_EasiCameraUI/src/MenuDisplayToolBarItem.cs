/*
 * Menu toolbar item that shows or hides the main menu popup beside the clicked element.
 */
using Sytazo.Paint.Framework;
using System.Windows;

namespace EasiCamera.UI {

    public class MenuDisplayToolBarItem : DisplayToolBarItem {

        public MenuDisplayToolBarItem() : base(false, ItemType.IconText) {
            SortHint = 1;

            FunctionModule = FunctionModule.ContrastView
                | FunctionModule.MainWindow;
        }

        protected override void OnNormalClick(object sender, RoutedEventArgs e) {

            // This is the only item here that reports its event before base handling.
            EC.EventReporter.ReportEvent("tb_menu");
            base.OnNormalClick(sender, e);

            // The popup is anchored to the clicked element and shifted 16 units left. Any other
            // kind of source shows nothing.
            if (e.OriginalSource is FrameworkElement element) {
                PopupHelper.ShowOrHideContentPopup(element, typeof(MainMenu), xOffset: -16);
            }            
        }
    }
}
