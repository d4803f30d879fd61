using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Windows.Input;
using Sytazo.Windows.Localization;
using EasiCamera.Business;

namespace EasiCamera.UI
{
    /// <summary>
    /// The panel of the picture-setting button: turns, zooms and fits the picture, and sets the
    /// camera's brightness and usage mode.
    /// </summary>
    public class ImageMenu : WrapPanel
    {
        public ImageMenu()
        {
            Width = 360;
            Background = Brushes.White;
            AddButton("RotateCounterClockwise", new DelegateCommand(() => PictureOperateController.CurrentController.RotateCounterClockwise()));
            AddButton("RotateClockwise", new DelegateCommand(() => PictureOperateController.CurrentController.RotateClockwise()));
            AddButton("ZoomIn", ECCommands.ZoomIn);
            AddButton("ZoomOut", ECCommands.ZoomOut);
            AddButton("Uniform", ECCommands.ResetViewToUniform);
            AddButton("BrightnessPlus", ECCommands.PlusBrightness);
            AddButton("BrightnessMinus", ECCommands.MinusBrightness);
            AddButton("BrightnessAuto", ECCommands.AutoToBrightness);
            AddButton("PhotoMode", ECCommands.ToPhotoMode);
            AddButton("TextMode", ECCommands.ToTextMode);
            AddButton("DynamicMode", ECCommands.ToDynamicMode);
        }

        private void AddButton(string key, ICommand command)
        {
            Children.Add(new Button { Content = Lang.Get("Lang.ImageMenu." + key), Command = command, Margin = new Thickness(4) });
        }
    }
}
