/*
 * Code-behind for a user control; its constructor only loads the content defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasiCamera.UI
{
    public partial class CircleScoreGrid : UserControl
    {
        public CircleScoreGrid()
        {
            InitializeComponent();
        }
    }
}
