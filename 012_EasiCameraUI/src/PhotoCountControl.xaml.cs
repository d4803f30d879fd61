/*
 * Code-behind for the badge that displays a photo count through its PhotoCount property.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasiCamera.UI
{
    /// <summary>
    /// PhotoCountControl.xaml 的交互逻辑
    /// </summary>
    public partial class PhotoCountControl : UserControl
    {
        public static readonly DependencyProperty PhotoCountProperty = DependencyProperty.Register(
            "PhotoCount", typeof (int), typeof(PhotoCountControl), new PropertyMetadata(default(int)));

        public int PhotoCount
        {
            get { return (int) GetValue(PhotoCountProperty); }
            set { SetValue(PhotoCountProperty, value); }
        }


        public PhotoCountControl()
        {
            InitializeComponent();

            // The control is its own data context, so the XAML binds directly to PhotoCount.
            DataContext = this;
        }
    }
}
