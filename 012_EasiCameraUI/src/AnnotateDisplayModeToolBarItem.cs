/*
 * Toolbar item that pairs pen mode with the hard-pen command, shown in the main window and in
 * contrast view.
 */
using Sytazo.Paint.Framework;

namespace EasiCamera.UI {        
    public class AnnotateDisplayModeToolBarItem : DisplayModeToolBarItem {

        public AnnotateDisplayModeToolBarItem() {
            
            Mode = Modes.PenMode;
            Command = ECCommands.ToHardpenMode;
            SortHint = 51;

            FunctionModule = FunctionModule.ContrastView
                | FunctionModule.MainWindow;
        }
    }
}
