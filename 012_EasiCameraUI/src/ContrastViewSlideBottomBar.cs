using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Sytazo.Windows.Localization;

namespace EasiCamera.UI
{
    /// <summary>
    /// Bar of a contrast view session (its DataContext): how many pictures it compares, a button
    /// that ends it and one that folds the sidebar away.
    /// </summary>
    public class ContrastViewSlideBottomBar : StackPanel
    {
        public ContrastViewSlideBottomBar()
        {
            Orientation = Orientation.Horizontal;
            var count = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            count.SetBinding(TextBlock.TextProperty, new Binding("ContrastViewItems.Count") { StringFormat = "{0}/4" });
            var exitButton = new Button { Content = Lang.Get("Lang.DisplayToolBar.ExitContrastView") };
            exitButton.Click += (sender, e) => EC.ContrastViewService.Exit();
            ButtonSlideBarHide = new Button { Content = Lang.Get("Lang.DisplayToolBar.HiddeSidebar") };
            ButtonSlideBarHide.Click += (sender, e) => EC.BoardApi.CurrentSidebarStatus = SidebarStatus.Hidden;
            Children.Add(count);
            Children.Add(exitButton);
            Children.Add(ButtonSlideBarHide);
        }

        public Button ButtonSlideBarHide { get; }
    }
}
