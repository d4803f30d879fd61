using System.Windows;

namespace EasiCamera.UI
{
    /// <summary>
    /// Bar of a contrast view session (its DataContext): how many pictures it compares, a button
    /// that ends it and one that folds the sidebar away.
    /// </summary>
    public partial class ContrastViewSlideBottomBar
    {
        public ContrastViewSlideBottomBar()
        {
            InitializeComponent();
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            EC.ContrastViewService.Exit();
        }

        private void ButtonSlideBarHide_Click(object sender, RoutedEventArgs e)
        {
            EC.BoardApi.CurrentSidebarStatus = SidebarStatus.Hidden;
        }
    }
}
