/*
 * Icon toolbar item bound to the Minimize command, shown in the main window and in contrast view.
 */
namespace EasiCamera.UI {
    public class MinimizeDisplayToolBarItem : DisplayToolBarItem {

        public MinimizeDisplayToolBarItem() : base(false, ItemType.Icon) {

            Command = ECCommands.Minimize;
            SortHint = 11;

            FunctionModule = FunctionModule.ContrastView
                | FunctionModule.MainWindow;
        }
    }
}
