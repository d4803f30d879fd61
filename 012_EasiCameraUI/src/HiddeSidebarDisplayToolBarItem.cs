/*
 * Sidebar toolbar item declared for the Normal sidebar status. Its click switches the status to
 * Hidden, the counterpart of the show-sidebar item.
 */
using Sytazo.Paint.Framework;
using System.Windows;

namespace EasiCamera.UI {
    public class HiddeSidebarDisplayToolBarItem : SidebarToolBarItem {
        public HiddeSidebarDisplayToolBarItem() : base(true, ItemType.IconText) {

            SidebarStatus = SidebarStatus.Normal;
            SortHint = 151;
            FunctionModule = FunctionModule.ContrastView
                | FunctionModule.MainWindow
                | FunctionModule.ImageEnhance;            
        }

        protected override void OnNormalClick(object sender, RoutedEventArgs e) {
            // Base click handling runs before the status change.
            base.OnNormalClick(sender, e);
            EC.BoardApi.CurrentSidebarStatus = SidebarStatus.Hidden; 
        }
    }
}
