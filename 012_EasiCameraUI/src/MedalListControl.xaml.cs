/*
 * Lets the user set or clear the medal of the selected contrast view item by touching an entry in
 * the medal list. TouchDown records the touched element and start point. Once that touch moves
 * past the system drag distances, TouchMove stashes an invisible no-mode through Modes and sets
 * _hasStash. A window-level PreviewTouchUp pops that mode again; it is subscribed only while the
 * list is visible. TouchUp on the recorded element applies the selected medal.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace EasiCamera.UI
{
    /// <summary>
    ///     MedalListControl.xaml 的交互逻辑
    /// </summary>
    public partial class MedalListControl
    {
        /// <summary>
        ///     手势拖拽记录依据
        /// </summary>
        private bool _hasStash;

        /// <summary>
        /// Position of the touch start in ListBoxMedals coordinates, the same space TouchMove
        /// measures in.
        /// </summary>
        private Point _touchDownPoint;
        /// <summary>
        /// Original element of the current touch; move and up events from any other element are
        /// ignored, and it is reset to null after the touch ends.
        /// </summary>
        private object _touchSource;

        public MedalListControl()
        {
            InitializeComponent();
            ListBoxMedals.IsVisibleChanged += ListBoxMedals_IsVisibleChanged;
        }

        /// <summary>
        ///     切换与上层控件的事件绑定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxMedals_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Subscribing on show and unsubscribing on hide keeps at most one window handler
            // attached.
            if ((bool) e.NewValue)
            {
                Application.Current.MainWindow.PreviewTouchUp += MainWindow_PreviewTouchUp;
            }
            else
            {
                Application.Current.MainWindow.PreviewTouchUp -= MainWindow_PreviewTouchUp;
            }
        }

        /// <summary>
        ///     结束触摸时恢复混合模式（因为使用两指在面板中上下移动时会扰乱列表项的 UP 事件）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            // _hasStash pairs each Stash with exactly one Pop, so a touch up without a prior stash
            // pops nothing.
            if (_hasStash)
            {
                Modes.Pop();
                _hasStash = false;
            }
        }

        #region 勋章选取

        /// <summary>
        ///     选择改变后修改当前视图的勋章
        /// </summary>
        private void ChangeSelectMedal()
        {
            // Needs both a selected view item in the current session and a selected medal.
            if (EC.ContrastViewService.CurrentSession?.SelectedViewItem == null || ListBoxMedals.SelectedItem == null)
            {
                return;
            }

            if (ListBoxMedals.SelectedItem is ListBoxItem item)
            {
                // Choosing the medal the item already shows clears it to null; any other medal
                // replaces it.
                EC.ContrastViewService.CurrentSession.SelectedViewItem.MedalImageSource =
                    item.Content.Equals(EC.ContrastViewService.CurrentSession.SelectedViewItem.MedalImageSource)
                        ? null
                        : item.Content as BitmapSource;
            }
        }

        #endregion

        #region 手势支持

        /// <summary>
        ///     关闭当前奖杯选择菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Collapsing the control also hides the list, whose IsVisibleChanged then removes the
            // window touch handler.
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        ///     手势相关
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxItem_TouchDown(object sender, TouchEventArgs e)
        {
            _touchSource = e.OriginalSource;
            _touchDownPoint = e.GetTouchPoint(ListBoxMedals).Position;
        }

        /// <summary>
        ///     手势相关
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxItem_TouchMove(object sender, TouchEventArgs e)
        {
            // Skipping once stashed keeps a single drag from stashing more than one mode before
            // the pop.
            if (!e.OriginalSource.Equals(_touchSource) || _hasStash)
            {
                return;
            }

            var touchPoint = e.GetTouchPoint(ListBoxMedals);
            var vectorMove = touchPoint.Position - _touchDownPoint;
            // The touch must pass the system minimum drag distance on at least one axis before it
            // counts as a drag.
            if (Math.Abs(vectorMove.X) <= SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(vectorMove.Y) <= SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            Modes.Stash(Modes.UnvisibleNoMode);
            _hasStash = true;
        }

        /// <summary>
        ///     手势相关
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxItem_TouchUp(object sender, TouchEventArgs e)
        {
            if (!e.OriginalSource.Equals(_touchSource))
            {
                return;
            }

            // Runs even after a drag, so lifting on the same element still applies the medal.
            ChangeSelectMedal();
            _touchSource = null;
        }

        #endregion
    }
}
