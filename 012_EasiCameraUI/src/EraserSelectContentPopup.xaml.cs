using System.Windows;

namespace EasiCamera.UI
{
    /// <summary>
    /// Popup of the eraser button: wipes all ink off the current slide at once.
    /// </summary>
    public partial class EraserSelectContentPopup
    {
        public EraserSelectContentPopup()
        {
            InitializeComponent();
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            ECCommands.ClearAllInk.Execute(EC.BoardApi.CurrentSlide);
            IsOpen = false;
        }
    }
}
