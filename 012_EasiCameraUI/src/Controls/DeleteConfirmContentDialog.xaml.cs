using System.Windows;

namespace EasiCamera.UI.Controls
{
    /// <summary>
    /// Asks before the selected files are deleted; Result is true when the user agrees.
    /// </summary>
    public partial class DeleteConfirmContentDialog
    {
        public DeleteConfirmContentDialog()
        {
            InitializeComponent();
        }

        public bool Result { get; private set; }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            Hide();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
