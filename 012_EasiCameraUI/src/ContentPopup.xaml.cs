/*
 * Builds a popup whose base auto-close flag comes from the constructor and is false by default. On
 * every mouse press, the tunnelling preview event calls WindowHelper.SetMainWindowsActived before
 * the popup's content sees the press.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EasiCamera.UI
{
    /// <summary>
    /// ContentPopup.xaml 的交互逻辑
    /// </summary>
    public partial class ContentPopup : PopupEx
    {
        public ContentPopup()
            : this(false)
        {
        }

        public ContentPopup(bool isAutoColse)
            : base(isAutoColse)
        {
            this.InitializeComponent();
            this.PreviewMouseDown += ContentPopup_PreviewMouseDown;
        }

        private void ContentPopup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            WindowHelper.SetMainWindowsActived();
        }

    }
}
