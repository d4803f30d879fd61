using Sytazo.Paint.Framework;
using System.Windows;

namespace EasiCamera.UI {
    /// <summary>
    /// Shows the sidebar panel; shown in every listed mode, including IE.
    /// </summary>
    public class ShowSidebarDisplayToolBarItem : SidebarToolBarItem {

        public ShowSidebarDisplayToolBarItem() : base(true, ItemType.IconText) {

            SidebarStatus = SidebarStatus.ShowSidebar;
            SortHint = 141;

            
            FunctionModule = FunctionModule.TableControlMode
                | FunctionModule.CameraControlMode 
                | FunctionModule.MedalMode
                | FunctionModule.IE;            
        }

        protected override void OnNormalClick(object sender, RoutedEventArgs e) {
            base.OnNormalClick(sender, e);
            // Sets the status before ShowSideBar runs.
            EC.BoardApi.CurrentSidebarStatus = SidebarStatus.ShowSidebarPanel;
            EC.UiService.SideBarManager.ShowSideBar();
        }
    }
}
