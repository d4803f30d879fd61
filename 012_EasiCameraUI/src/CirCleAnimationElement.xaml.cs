/*
 * Code-behind for a circular progress element whose Percent value feeds the XAML path.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasiCamera.UI
{
    /// <summary>
    /// CirCleAnimationElement.xaml 的交互逻辑
    /// </summary>
    public partial class CirCleAnimationElement : UserControl
    {
        public static readonly DependencyProperty PercentProperty =
            DependencyProperty.Register("Percent", typeof(double), typeof(CirCleAnimationElement), new PropertyMetadata(0.0));

        public double Percent
        {
            get { return (double)GetValue(PercentProperty); }
            set { SetValue(PercentProperty, value); }
        }

        public CirCleAnimationElement()
        {
            InitializeComponent();
            // Only the path gets this control as its data context, so its bindings resolve against
            // Percent.
            CirClePath.DataContext = this;
        }
    }
}
