/*
 * Shows the contrast view items in a list box, selects the item under a stylus or mouse press,
 * toggles its video controls, applies dropped medal images, and switches each item's translate and
 * zoom gestures as the selection and board mode change. The constructor hands the list box to
 * EC.ContrastViewService. Loaded binds DataContext to the service's current session and subscribes
 * to selection, mode and drop events; Unloaded removes those handlers and clears the video map.
 * The press handlers walk the items, select the first container hit and pass the press point to
 * HandleVideoControl. HandleVideoControl binds the item's first Video to its MediaEditor on first
 * use and records it in _videos, and PlayButton_OnClick plays only videos recorded there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls;
using Sytazo.Windows;
using Sytazo.Windows.Interactions;
using EasiCamera.Control;
using EasiCamera.Util;

namespace EasiCamera.UI
{
    /// <summary>
    ///     ContrastViewControl.xaml 的交互逻辑
    /// </summary>
    public partial class ContrastViewControl
    {
        /// <summary>
        /// Maps the list index that was selected when a video was bound to the Video now bound into
        /// that item's MediaEditor. PlayButton_OnClick looks videos up by value, and Unloaded
        /// empties the map, so after a reload no video plays until its item is pressed again.
        /// </summary>
        private readonly Dictionary<int, Video> _videos = new Dictionary<int, Video>();

        public ContrastViewControl()
        {
            InitializeComponent();
            // The service needs the list at the first Enter, which switches the slide before this
            // control is loaded.
            EC.ContrastViewService.ContrastListBox = ListBoxViewItems;
            // Loaded subscribes and Unloaded unsubscribes the same handlers, so repeated load and
            // unload cycles leave one subscription of each.
            Loaded += ContrastViewControl_Loaded;
            Unloaded += ContrastViewControl_Unloaded;
        }

        #region 画笔点击事件

        /// <summary>
        /// Selects the container only when the stylus point lands on its rendered content; HitTest
        /// returns null when the point misses it. The result tells the caller to stop at the first
        /// item hit.
        /// </summary>
        private bool HitListBoxItemOperate(StylusDownEventArgs e, ListBoxItem listboxItem)
        {
            var hitResult = VisualTreeHelper.HitTest(listboxItem, e.GetPosition(listboxItem));
            if (hitResult == null)
            {
                return false;
            }

            listboxItem.IsSelected = true;
            return true;
        }

        #endregion

        #region 鼠标点击事件

        /// <summary>
        /// Mouse counterpart of HitListBoxItemOperate with the same hit and select logic.
        /// </summary>
        private bool MouseHitListBoxItemOperate(MouseButtonEventArgs e, ListBoxItem listboxItem)
        {
            var hitResult = VisualTreeHelper.HitTest(listboxItem, e.GetPosition(listboxItem));
            if (hitResult == null)
            {
                return false;
            }

            listboxItem.IsSelected = true;
            return true;
        }

        #endregion

        #region 列表项中视频播放等控制控件

        /// <summary>
        /// The point is relative to listboxItem. Items without a Video element, and containers
        /// whose template has no MediaEditor, are left unchanged.
        /// </summary>
        private void HandleVideoControl(ListBoxItem listboxItem, Point e)
        {
            // 获取当前列表项内容
            var viewItem = listboxItem.DataContext as ContrastViewItem;
            // 获取视频播放控件
            if (viewItem == null || !viewItem.SlideContent.Elements.OfType<Video>().Any())
            {
                return;
            }

            var mediaEditor = listboxItem.FindVisualDescendant<MediaEditor>();
            if (mediaEditor == null)
            {
                return;
            }

            // 当前列表项已有播放器，不再进行赋值
            if (mediaEditor.Video == null)
            {
                // Only the first Video of the slide is bound; any further videos on the same slide
                // get no player.
                var video = viewItem.SlideContent.Elements.OfType<Video>().First();
                // 将视频控件与媒体播放器进行绑定
                mediaEditor.SetVideo(video);

                // 记录播放的视频列表信息
                if (!_videos.ContainsValue(video))
                {
                    // Uses the current SelectedIndex as the key, which holds because the caller
                    // selected this item just before. An index that already has a different video
                    // is reassigned to this one.
                    _videos[ListBoxViewItems.SelectedIndex] = video;
                }
            }

            // 如果点击的是 MediaEditor 等可以判断出被点击到的进度条等进行拖动设置
            var hitTestResult = VisualTreeHelper.HitTest(listboxItem, e);
            // A press on a visible media editor or interactive button is left to that control, so
            // dragging the progress bar or pressing a button does not also toggle the editor's
            // visibility.
            var visualHitMediaEditor = hitTestResult.VisualHit.VisualAncestor<MediaEditor>();
            var visualHitInteractiveButton = hitTestResult.VisualHit.VisualAncestor<InteractiveButton>();
            if (visualHitMediaEditor != null && visualHitMediaEditor.IsVisible ||
                visualHitInteractiveButton != null && visualHitInteractiveButton.IsVisible)
            {
                return;
            }

            // 点击列表项控制播放控件的显示隐藏
            ChangeMediaEditorVisibility(viewItem, mediaEditor.IsVisible ? Visibility.Collapsed : Visibility.Visible);
        }

        #endregion

        #region 事件绑定

        /// <summary>
        ///     勋章拖放到列表项上时设置该项的勋章，拖放相同的勋章则取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContrastViewControl_Drop(object sender, DragEventArgs e)
        {
            // Drops whose data carries no DragDropWindow thumbnail return here without closing any
            // window.
            if (!(DragDropExtension.GetThumbnail(e.Data as DataObject) is DragDropWindow window))
            {
                return;
            }

            foreach (var item in ListBoxViewItems.ItemsSource)
            {
                var container = ListBoxViewItems.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                // ContainerFromItem returns null for items whose container is not generated, so
                // those items can never receive a medal.
                var successHit = container != null && VisualTreeHelper.HitTest(container, e.GetPosition(container)) != null;
                if (!successHit)
                {
                    continue;
                }

                // Only a drag window whose Image holds a BitmapSource can set a medal; other
                // images end the loop without a match and fall through to closing the window.
                if (((Image) window.Content).Source is BitmapSource newImageSource &&
                    item is ContrastViewItem viewItem)
                {
                    // 若为空视图，不允许设置
                    if (viewItem.Equals(ContrastViewItem.EmptyViewItem))
                    {
                        // The empty view item refuses medals; breaking here still lets the window
                        // close below.
                        break;
                    }

                    // 重复的勋章都进行隐藏操作
                    viewItem.MedalImageSource = newImageSource.Equals(viewItem.MedalImageSource) ? null : newImageSource;
                    break;
                }
            }

            // The drag window is closed whether or not an item took the medal.
            window.Close();
        }

        /// <summary>
        ///     卸载时取消控件相关事件绑定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContrastViewControl_Unloaded(object sender, RoutedEventArgs e)
        {
            EC.BoardApi.ModeChanged -= BoardApi_ModeChanged;
            Drop -= ContrastViewControl_Drop;
            ListBoxViewItems.SelectionChanged -= ListBoxViewItems_SelectionChanged;
            // Clearing the map means videos bound before unloading are no longer playable through
            // PlayButton_OnClick.
            _videos.Clear();
        }

        /// <summary>
        ///     加载时保存控件与数据并绑定相关事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContrastViewControl_Loaded(object sender, RoutedEventArgs e)
        {
            // 绑定对比视图控件数据源
            DataContext = EC.ContrastViewService?.CurrentSession;
            // 保存控件供服务使用
            EC.ContrastViewService.ContrastListBox = ListBoxViewItems;
            // 设置当前选择项的手势
            ConfigViewItemGestures(ListBoxViewItems.SelectedItem, ManipulationModes.TranslateX | ManipulationModes.TranslateY | ManipulationModes.Scale);

            // 绑定坐标系变动事件
            if (EC.BoardApi.CurrentSlide is TransformSlide slide)
            {
                slide.MakeElementAdaptToSlide(this);
            }

            // These three subscriptions mirror the three removals in ContrastViewControl_Unloaded.
            ListBoxViewItems.SelectionChanged += ListBoxViewItems_SelectionChanged;
            EC.BoardApi.ModeChanged += BoardApi_ModeChanged;
            Drop += ContrastViewControl_Drop;
        }

        #endregion

        #region 手势管理

        /// <summary>
        ///     整个对比视图可以全局响应双指手势
        ///     画笔相关指令只有在 NoMode 时才开启
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BoardApi_ModeChanged(object sender, ModeChangeEventArgs e)
        {
            // Only the selected item is reconfigured: NoMode enables translate and scale on it,
            // and any other mode sets its gestures to None.
            if (e.NewValue is NoMode)
            {
                // 说明此时离开批注界面需要设置画笔相关手势支持
                ConfigViewItemGestures(ListBoxViewItems.SelectedItem,
                    ManipulationModes.TranslateX | ManipulationModes.TranslateY | ManipulationModes.Scale);
            }
            else
            {
                // 说明现在进入批注模式，此时禁用巩固手势拦截
                ConfigViewItemGestures(ListBoxViewItems.SelectedItem, ManipulationModes.None);
            }
        }

        /// <summary>
        ///     设置选中和未选中的项的手势
        ///     选中的项可以进行巩固操作
        ///     未选中的项不可操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxViewItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Set when the empty view item is among the newly selected items; that selection is
            // then undone. Example: with item A selected, choosing the empty item gives Added
            // {Empty} and Removed {A}, so A is selected again with gestures on and its media
            // editor hidden. With nothing selected before, Removed is empty and the selection is
            // cleared below.
            var supportX = false;
            // 先打开选中的手势功能
            foreach (var item in e.AddedItems)
            {
                if (item is ContrastViewItem viewItem && viewItem.Equals(ContrastViewItem.EmptyViewItem))
                {
                    supportX = true;
                    continue;
                }

                ConfigViewItemGestures(item,
                    ManipulationModes.TranslateX | ManipulationModes.TranslateY | ManipulationModes.Scale);
            }

            // 再关闭取消选中的手势功能
            foreach (var item in e.RemovedItems)
            {
                // 如果相当于不允许取消选中，需要设置回去
                if (supportX)
                {
                    // Assigning SelectedItem raises SelectionChanged again, so this handler
                    // re-enters with the reverse change.
                    ListBoxViewItems.SelectedItem = item;
                    ConfigViewItemGestures(item,
                        ManipulationModes.TranslateX | ManipulationModes.TranslateY | ManipulationModes.Scale);
                }
                else
                {
                    ConfigViewItemGestures(item, ManipulationModes.None);
                }

                // Every deselected item's media editor is hidden, including one that was just
                // selected again above.
                ChangeMediaEditorVisibility(item, Visibility.Collapsed);
            }

            if (supportX && e.RemovedItems.Count <= 0)
            {
                // Clears the selection when the empty view item was picked with no earlier
                // selection to restore.
                ListBoxViewItems.SelectedIndex = -1;
            }
        }

        /// <summary>
        ///     视频播放等控件的显示与隐藏
        /// </summary>
        /// <param name="item"></param>
        /// <param name="visibility"></param>
        private void ChangeMediaEditorVisibility(object item, Visibility visibility)
        {
            // Finds the container by the item's index in the session's ContrastViewItems, which
            // relies on the list box showing items in that collection's order. Items not in the
            // session, or without a generated container or MediaEditor, stay unchanged.
            if (item is ContrastViewItem viewItem && viewItem.SlideContent.Elements.OfType<Video>().Any())
            {
                var index = EC.ContrastViewService.CurrentSession.ContrastViewItems.IndexOf(viewItem);
                if (index < 0)
                {
                    return;
                }

                var listBoxItem = ListBoxViewItems.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
                var mediaEditor = listBoxItem?.FindVisualDescendant<MediaEditor>();
                if (mediaEditor != null)
                {
                    mediaEditor.Visibility = visibility;
                }
            }
        }

        /// <summary>
        ///     设置列表项是否支持单指手势操作
        /// </summary>
        /// <param name="viewItem"></param>
        /// <param name="supportGestures"></param>
        private void ConfigViewItemGestures(object viewItem, ManipulationModes supportGestures)
        {
            // Looks up the behavior named TZRBehavior in the item container's template. Nothing
            // happens when the item is null, has no generated container, or its template has no
            // such part.
            if (ListBoxViewItems.ItemContainerGenerator.ContainerFromItem(viewItem) is ListBoxItem listBoxItem &&
                listBoxItem.Template.FindName("TZRBehavior", listBoxItem) is
                    TranslateZoomRotateExtensionBehavior translateBehavior)
            {
                translateBehavior.SupportedGestures = supportGestures;
            }
        }

        #endregion

        #region 界面操作

        /// <summary>
        ///     全屏操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonFullScreen_Click(object sender, RoutedEventArgs e)
        {
            if (EC.ContrastViewService != null)
            {
                ((MainWindow) Application.Current.MainWindow).MedalListControl.Visibility = Visibility.Collapsed;
                EC.ContrastViewService.FullScreenViewItem(ListBoxViewItems.SelectedItem as ContrastViewItem);
            }
        }

        private void PlayButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Plays only a video already bound by HandleVideoControl for this item; before the
            // first tap on the item, the button does nothing.
            var video = (ListBoxViewItems.SelectedItem as ContrastViewItem)?.SlideContent.Elements.OfType<Video>().FirstOrDefault();
            if (video != null && _videos.ContainsValue(video))
            {
                video.Play();
            }
        }

        #endregion

        #region 画笔与鼠标事件

        /// <summary>
        /// Items are tested in ItemsSource order and only the first hit is selected and handled, so
        /// overlapping containers favour the earlier item.
        /// </summary>
        private void ListBoxViewItems_OnStylusDown(object sender, StylusDownEventArgs e)
        {
            // 条目需逐个判断点击事件
            foreach (var item in ListBoxViewItems.ItemsSource)
            {
                if (!(ListBoxViewItems.ItemContainerGenerator.ContainerFromItem(item) is ListBoxItem listboxItem))
                {
                    continue;
                }

                var successHit = HitListBoxItemOperate(e, listboxItem);
                if (successHit)
                {
                    HandleVideoControl(listboxItem, e.GetPosition(listboxItem));
                    break;
                }
            }
        }

        /// <summary>
        /// Runs on the tunnelling preview event, before child controls such as the media editor
        /// handle the press, with the same first-hit logic as the stylus handler.
        /// </summary>
        private void ListBoxViewItems_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // 条目需逐个判断点击事件
            foreach (var item in ListBoxViewItems.ItemsSource)
            {
                if (!(ListBoxViewItems.ItemContainerGenerator.ContainerFromItem(item) is ListBoxItem listboxItem))
                {
                    continue;
                }

                var successHit = MouseHitListBoxItemOperate(e, listboxItem);
                if (successHit)
                {
                    HandleVideoControl(listboxItem, e.GetPosition(listboxItem));
                    break;
                }
            }
        }

        #endregion

        private void ButtonDelete_OnClick(object sender, RoutedEventArgs e)
        {
            if (EC.ContrastViewService != null)
            {
                // Passes null when nothing is selected or the selection is not a ContrastViewItem.
                EC.ContrastViewService.RemoveViewItem(ListBoxViewItems.SelectedItem as ContrastViewItem);
            }
        }
    }
}
