/*
 * Toolbar item that pairs roam mode with the roam command, for the main window and contrast view.
 */
using Sytazo.Paint.Framework;

namespace EasiCamera.UI {
    public class MoveDisplayModeToolBarItem : DisplayModeToolBarItem {

        public MoveDisplayModeToolBarItem() {

            Mode = Modes.RoamMode;
            Command = ECCommands.ToRoamMode;
            SortHint = 41;

            FunctionModule = FunctionModule.ContrastView
                | FunctionModule.MainWindow;
        }
    }
}
