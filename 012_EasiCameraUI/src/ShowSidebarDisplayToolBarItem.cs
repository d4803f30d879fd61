/*
 * Sidebar item declared for the Hidden sidebar status. Its click sets the status back to Normal
 * and shows the side bar, mirroring the hide item.
 */
using Sytazo.Paint.Framework;
using System.Windows;

namespace EasiCamera.UI {
    public class ShowSidebarDisplayToolBarItem : SidebarToolBarItem {

        public ShowSidebarDisplayToolBarItem() : base(true, ItemType.IconText) {

            SidebarStatus = SidebarStatus.Hidden;
            SortHint = 141;

            
            FunctionModule = FunctionModule.ContrastView
                | FunctionModule.MainWindow
                | FunctionModule.ImageEnhance;            
        }

        protected override void OnNormalClick(object sender, RoutedEventArgs e) {
            base.OnNormalClick(sender, e);
            // The status is set before the side bar is shown.
            EC.BoardApi.CurrentSidebarStatus = SidebarStatus.Normal;
            EC.UiService.SideBarManager.ShowSideBar();
        }
    }
}
