/*
 * Undo toolbar item for the main window and contrast view, with no command set here.
 */
namespace EasiCamera.UI {
    public class UndoDisplayToolBarItem : DisplayToolBarItem {

        public UndoDisplayToolBarItem() : base(false, ItemType.IconText) {

            SortHint = 71;

            FunctionModule = FunctionModule.ContrastView
                | FunctionModule.MainWindow;
        }
    }
}
