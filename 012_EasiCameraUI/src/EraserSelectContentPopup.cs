using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Windows.Localization;

namespace EasiCamera.UI
{
    /// <summary>
    /// Popup of the eraser button: wipes all ink off the current slide at once.
    /// </summary>
    public class EraserSelectContentPopup : PopupEx
    {
        public EraserSelectContentPopup()
        {
            var clearButton = new Button { Content = Lang.Get("Lang.DisplayToolBar.ClearAllInk"), Padding = new Thickness(16, 8, 16, 8) };
            clearButton.Click += (sender, e) =>
            {
                ECCommands.ClearAllInk.Execute(EC.BoardApi.CurrentSlide);
                IsOpen = false;
            };
            Child = new Border { Background = Brushes.White, Child = clearButton };
        }
    }
}
