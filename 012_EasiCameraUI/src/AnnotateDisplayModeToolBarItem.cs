using Sytazo.Paint.Framework;

namespace EasiCamera.UI {        
    public class AnnotateDisplayModeToolBarItem : DisplayModeToolBarItem {

        public AnnotateDisplayModeToolBarItem() {
            
            // PenMode is cast to Mode here, while the move and eraser buttons assign their modes
            // without a cast.
            Mode = (Sytazo.Paint.Framework.Mode)Modes.PenMode;
            Command = ECCommands.ToHardpenMode;
            SortHint = 51;

            FunctionModule = FunctionModule.ContrastView
                | FunctionModule.MainWindow;
        }
    }
}
