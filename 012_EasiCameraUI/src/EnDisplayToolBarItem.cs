/*
 * Text toolbar item bound to the Minimize command, shown in the main window and in contrast view.
 */
namespace EasiCamera.UI {
    public class EnDisplayToolBarItem : DisplayToolBarItem {

        public EnDisplayToolBarItem() : base(false, ItemType.Text) {

            Command = ECCommands.Minimize;
            SortHint = 31;

            FunctionModule = FunctionModule.ContrastView
                | FunctionModule.MainWindow;
        }
    }
}
