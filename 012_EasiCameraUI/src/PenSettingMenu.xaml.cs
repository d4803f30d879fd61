/*
 * Code-behind for the pen settings menu: two list boxes pick ink thickness and ink colour and push
 * the choice to the board exposed by EC.BoardApi. On load the lists are synced to the current
 * values. Each later selection stores the value, switches to pen mode and reports a usage event.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;
using EasiCamera;

namespace EasiCamera.UI
{
    /// <summary>
    /// 笔画设置界面
    /// </summary>
    public partial class PenSettingMenu
    {
        public PenSettingMenu()
        {
            InitializeComponent();
            this.ColorBrushListBox.SelectionChanged += this.ColorBrushList_OnSelectionChanged;
            this.StrokeThinessListBox.SelectionChanged += this.StrokeThinessListBox_OnSelectionChanged;
            Loaded += PenSettingMenu_Loaded;
        }

        private void PenSettingMenu_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting SelectedItem here raises SelectionChanged when the value differs, which runs
            // the handlers below, including their mode switch and report.
            this.StrokeThinessListBox.SelectedItem = EC.BoardApi.SelectedInkThickness;
            var board = EC.BoardApi.Board;
            if (board == null)
            {
                return;
            }

            this.ColorBrushListBox.SelectedItem = board.GetSettings<InkBoardSettings>().InkColor;
        }


        /// <summary>
        /// 改变笔画
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StrokeThinessListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A negative index means the selection was cleared, so there is no item to cast.
            if (this.StrokeThinessListBox.SelectedIndex < 0)
            {
                return;
            }

            // The items must be boxed doubles, or this cast throws.
            double item = (double)this.StrokeThinessListBox.SelectedItem;
            if (EC.BoardApi.Board == null)
            {
                return;
            }

            // Thickness is stored on BoardApi and then applied by TrySetPenThickness, while colour
            // goes straight into the board settings.
            EC.BoardApi.SelectedInkThickness = item;
            EC.BoardApi.TrySetPenThickness();
            Modes.SwitchMode(Modes.PenMode);
            // Invariant culture reports 2.5 as "2.5" even on systems that use a comma decimal
            // separator.
            EC.EventReporter.ReportEvent("ps_thickness",item.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 改变颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColorBrushList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.ColorBrushListBox.SelectedIndex < 0)
            {
                return;
            }
            
            // The items must be Color values. Color.ToString below gives the #AARRGGBB form.
            Color item = (Color)this.ColorBrushListBox.SelectedItem;
            var inkBoard = EC.BoardApi.Board;
            if (inkBoard == null)
            {
                return;
            }

            inkBoard.GetSettings<InkBoardSettings>().InkColor = item;

            Modes.SwitchMode(Modes.PenMode);
            EC.EventReporter.ReportEvent("ps_color",item.ToString());
        }
    }
}
