using System.Windows;
using EasiCamera.Business;

namespace EasiCamera.UI
{
    /// <summary>
    /// The panel of the picture-setting button: turns, zooms and fits the picture, and sets the
    /// camera's brightness and usage mode.
    /// </summary>
    public partial class ImageMenu
    {
        public ImageMenu()
        {
            InitializeComponent();
        }

        private void RotateCounterClockwiseButton_Click(object sender, RoutedEventArgs e)
        {
            PictureOperateController.CurrentController.RotateCounterClockwise();
        }

        private void RotateClockwiseButton_Click(object sender, RoutedEventArgs e)
        {
            PictureOperateController.CurrentController.RotateClockwise();
        }
    }
}
