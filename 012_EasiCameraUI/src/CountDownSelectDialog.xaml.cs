/*
 * Countdown picker window for a delayed photo. Each button reports an event and overlays a
 * countdown tip of five or ten seconds on the board. It then prepares the board for the timed
 * capture and closes. While the window is loaded, a camera switch closes it.
 */
using Sytazo.Linq;
using Sytazo.Paint;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;
using EasiCamera.Business;
using EasiCamera.UI;
using EasiCamera.Util;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace EasiCamera.UI
{
    /// <summary>
    /// Interaction logic for CountDownSelectDialog.xaml
    /// </summary>
    public partial class CountDownSelectDialog : Window
    {
        public CountDownSelectDialog()
        {
            InitializeComponent();
            
            // Subscribing on Loaded and removing on Unloaded keeps the static camera event from
            // holding this window after it unloads.
            Loaded += (sender, args) =>
            {
                EC.CameraApi.CameraSwitched += CameraApi_CameraSwitched;
            };
            Unloaded += (sender, args) =>
            {
                EC.CameraApi.CameraSwitched -= CameraApi_CameraSwitched;
            };
        }

        /// <summary>
        /// A camera switch invalidates the pending choice, so the window simply closes.
        /// </summary>
        private void CameraApi_CameraSwitched(object sender, ValueChangeEventArgs<CameraInfo> e)
        {
            Close();
        }

        private void ButtonCountDownFiveSec_Click(object sender, RoutedEventArgs e)
        {
            EC.EventReporter.ReportEvent("TimeLapsePhotoCapture_5Sec");
            AddTipsAdorner(5);
            CommonOperation();
        }

        private void ButtonCountDownTenSec_Click(object sender, RoutedEventArgs e)
        {
            EC.EventReporter.ReportEvent("TimeLapsePhotoCapture_10Sec");
            AddTipsAdorner(10);
            CommonOperation();
        }

        /// <summary>
        /// 增加倒计时提示蒙层
        /// </summary>
        private void AddTipsAdorner(int countDownNum)
        {
            // Relies on the board containing a SlideViewbox that has an adorner layer; the
            // countdown adorner decorates that element.
            var board = EC.BoardApi.Board.FindVisualDescendant<SlideViewbox>();
            var adornerLayer = AdornerLayer.GetAdornerLayer(board);
            var adorner = new TimeLapsePhotoCaptureTextTipsAnimationAdorner(board, countDownNum);
            adornerLayer.Add(adorner);
        }

        /// <summary>
        /// Hides the toolbar and every ink element on the current slide, then switches to the
        /// timed-capture operation. The current mode is stashed before the switch so it can be
        /// restored afterwards. Finally it resets the view, hides the sidebar and closes the
        /// window.
        /// </summary>
        private void CommonOperation()
        {
            (Application.Current.MainWindow as IUiService).DisplayToolBar.Hide();
            EC.BoardApi.CurrentSlide.Elements.OfType<Ink>().ForEach(x => x.Visibility = Visibility.Collapsed);
            SlideOperationManager.StashOldModeForCurrentOperationType();
            SlideOperationManager.SwitchSlideOperation(SlideOperationType.TimeLapsePhotoCaptured);
            ECCommands.ExecuteCommand(ECCommands.ResetViewToUniform);
            EC.BoardApi.CurrentSidebarStatus = SidebarStatus.Hidden;
            Close();
        }
    }
}
