/*
 * Asks whether to update, as a modal dialog. IsNeedUpdate starts false, so any close other than
 * Yes, including No, counts as declining; MainWindow reads it after ShowDialog.
 */
using System.Windows;

namespace DrareNex
{
    /// <summary>
    /// UpdatePrompt.xaml 的交互逻辑
    /// </summary>
    public partial class UpdatePrompt : Window
    {
        public bool IsNeedUpdate { get; private set; }

        public UpdatePrompt()
        {
            InitializeComponent();
            IsNeedUpdate = false;
            YesButton.Click += (s, e) =>
            {
                IsNeedUpdate = true;
                Close();
            };
            NoButton.Click += (s, e) => Close();
            MouseLeftButtonDown += (s, e) => DragMove();
        }
    }
}
