/*
 * Toolbar item that pairs point-eraser mode with the erase command, for the main window and
 * contrast view.
 */
using Sytazo.Paint.Framework;

namespace EasiCamera.UI {
    public class EraserDisplayModeToolBarItem : DisplayModeToolBarItem {

        public EraserDisplayModeToolBarItem() {

            Mode = Modes.PointEraserMode;
            Command = ECCommands.ToEraseMode;
            SortHint = 61;

            FunctionModule = FunctionModule.ContrastView
                | FunctionModule.MainWindow;
        }
    }
}
