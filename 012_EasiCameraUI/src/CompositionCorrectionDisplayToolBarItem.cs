/*
 * Toolbar item whose command lays a scan-composition control over the main grid and hides the side
 * bar. It is shown in the main window only.
 */
using Sytazo.Windows.Input;
using System.Windows.Controls;

namespace EasiCamera.UI {
    public class CompositionCorrectionDisplayToolBarItem : DisplayToolBarItem {
        public CompositionCorrectionDisplayToolBarItem() : base(false, ItemType.IconText){
            SortHint = 102;
            FunctionModule = FunctionModule.MainWindow;

            // Each run adds a new control instance to the grid.
            Command = new DelegateCommand(() => {
                var grid = EC.UiService.TheMainGrid;
                var scanCompositionControl = new ScanCompositionControl();
                grid.Children.Add(scanCompositionControl);
                EC.UiService.SideBarManager.HideSideBar();
            });
        }
    }
}
