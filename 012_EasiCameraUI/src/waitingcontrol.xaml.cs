/*
 * Code-behind for a waiting overlay: it exposes a WaitBackground brush dependency property,
 * defaulting to null, for XAML to bind, and paints the loading spinner white at construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EasiCamera.UI
{
    /// <summary>
    /// WaitingControl.xaml 的交互逻辑
    /// </summary>
    public partial class WaitingControl 
    {
        public static readonly DependencyProperty WaitBackgroundProperty = DependencyProperty.Register(
            "WaitBackground", typeof(Brush), typeof(WaitingControl), new PropertyMetadata(default(Brush)));

        public Brush WaitBackground
        {
            // The CLR wrapper only forwards to the dependency property, so bindings and styles
            // that set WaitBackgroundProperty directly bypass it.
            get { return (Brush) GetValue(WaitBackgroundProperty); }
            set { SetValue(WaitBackgroundProperty, value); }
        }

        public WaitingControl()
        {
            InitializeComponent();
            ChrysanthemumLoading.ForegroundBrush = new SolidColorBrush(Colors.White);
        }
    }
}
