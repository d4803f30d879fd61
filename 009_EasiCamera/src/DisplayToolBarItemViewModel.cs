/*
 * Sorts the toolbar UiItems of the current function module into the observable groups the toolbar
 * binds to. The constructor subscribes to app type, slide, function module, sidebar, mode and
 * camera changes, which all lead to RefreshUiItemState or to a recheck of the mode buttons.
 * RefreshUiItemState filters AllUiItems by module and fills each group by a group key suffix. It
 * then calls UpdateInsideUiItemsByCondition, which uses the callback given to SetWidthDetection to
 * move overflowing image and extension items into InsideUiItems. AllUiItems must be assigned
 * before any of these events fires.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using EasiCamera.Annotations;

namespace EasiCamera
{
    public class DisplayToolBarItemViewModel
    {
        /// <summary>
        /// The source list that every refresh filters; it is read again on each call to
        /// RefreshUiItemState.
        /// </summary>
        public ReadOnlyCollection<UiItem> AllUiItems { get; set; }

        /// <summary>
        /// 当前与指定插件相关的所有AllUIItems中可用UI的集合（IF插件需维护此集合）
        /// </summary>
        public IEnumerable<UiItem> CurrentFunctionUiItems { get; private set; }

        public ObservableCollection<UiItem> ExtentionUiItems { get; } = new ObservableCollection<UiItem>();

        /// <summary>
        /// Tuple（<see cref="DisplayToolBarOfBoard.MainContentCanvas.ActualWidth"/>, <see cref="Item"/>）;
        /// </summary>
        private Func<(double, double)> _widthDetection;

        /// <summary>
        /// The subscriptions are made before the collections are created below, and no
        /// unsubscription is done in this class.
        /// </summary>
        public DisplayToolBarItemViewModel()
        {
            EC.AppConfig.AppTypeChanged += delegate (object sender1, AppTypeChangedArgument args)
                                            {
                                                RefreshUiItemState();
                                            };

            EC.BoardApi.Board.CurrentSlideChanged += Board_CurrentSlideChanged;
            EC.BoardApi.FunctionModuleChanged += BoardApi_FunctionModuleChanged;
            EC.BoardApi.SidebarStatusChanged += (sender1, args) => RefreshUiItemState();

            EC.BoardApi.ModeChanged += BoardApi_ModeChanged;

            EC.CameraApi.CameraSwitched += (sender, args) => RefreshUiItemState();
            
            LeftUiItems = new ObservableCollection<UiItem>();
            DefaultToolUiItems = new ObservableCollection<UiItem>();
            ImageUiItems = new ObservableCollection<UiItem>();
            InsideUiItems = new ObservableCollection<UiItem>();

            CurrentFunctionUiItems = new List<UiItem>();

            SidebarUiItems = new ObservableCollection<UiItem>();
        }

        /// <summary>
        /// 用于探测当前展台可伸展大小。坐标为ItemsControl（<see cref="DisplayToolBarOfBoard.MainContentCanvas"/>）的可伸展空间。
        /// </summary>
        /// <param name="widthDetection">应返回Tuple（<see cref="Item"/>为显示元素，
        /// <see cref="DisplayToolBarOfBoard.MainContentCanvas.ActualWidth"/>, <see cref="Item"/>.Width）;</param>
        public void SetWidthDetection(Func<(double, double)> widthDetection)
        {
            // The callback must return the available width and the width of one button. While it
            // is null, UpdateInsideUiItemsByCondition skips the overflow layout.
            _widthDetection = widthDetection;
        }

        /// <summary>
        /// After the refresh, if the default tool group holds any mode buttons, all are unchecked
        /// and the first one, which is the lowest SortHint, is checked.
        /// </summary>
        private void BoardApi_FunctionModuleChanged(object sender, FunctionModuleChangedEventArgs e)
        {
            RefreshUiItemState();

            if (DefaultToolUiItems.Any(x => x is DisplayModeToolBarItem))
            {
                DefaultToolUiItems.OfType<DisplayModeToolBarItem>().ForEach(x =>
                {
                    x.IsChecked = false;
                });

                DisplayModeToolBarItem defaultTool = DefaultToolUiItems.OfType<DisplayModeToolBarItem>().FirstOrDefault();
                if (defaultTool != null)
                {
                    defaultTool.IsChecked = true;
                }
            }           
        }

        private void Board_CurrentSlideChanged(object sender, RoutedPropertyChangedEventArgs<Slide> e)
        {
            // Only moves onto or off the camera slide change the toolbar, so other slide switches
            // skip the refresh.
            if (e.OldValue.Equals(EC.BoardApi.Board.GetCameraSlide()) ||
                e.NewValue.Equals(EC.BoardApi.Board.GetCameraSlide()))
            {
                RefreshUiItemState();
            }
        }

        /// <summary>
        /// Checks every mode button whose Mode has the same runtime type as the current mode; with
        /// no mode active, the button keyed Move is checked instead.
        /// </summary>
        private void BoardApi_ModeChanged(object sender, ModeChangeEventArgs e)
        {
            foreach (var item in DefaultToolUiItems.OfType<DisplayModeToolBarItem>())
            {
                if (item.Mode.GetType() == EC.BoardApi.CurrentMode.GetType() ||
                    (EC.BoardApi.CurrentMode == Modes.NoMode && item.Key == "Move"))
                {
                    item.IsChecked = true;
                }
                else
                {
                    item.IsChecked = false;
                }
            }
        }

        #region 在界面上展示UI的集合

        /// <summary>
        /// 智能插线笔，左侧
        /// </summary>
        public ObservableCollection<UiItem> LeftUiItems { get; }

        /// <summary>
        /// IF插件使用
        /// </summary>
        public ObservableCollection<UiItem> LeftEnUiItems { get; }

        /// <summary>
        /// 智能插线笔，右侧
        /// </summary>
        public ObservableCollection<UiItem> DefaultToolUiItems { get; }

        /// <summary>
        /// 上一张下一张工具
        /// </summary>
        public ObservableCollection<UiItem> ImageUiItems { get; }

        /// <summary>
        /// 切换摄像头、保存、打印、对比视图工具
        /// </summary>
        public ObservableCollection<UiItem> InsideUiItems { get; }

        /// <summary>
        /// IF插件，中间
        /// </summary>
        public ObservableCollection<UiItem> CenterEnUiItems { get; }

        public ObservableCollection<UiItem> SidebarUiItems { get; }
        #endregion

        /// <summary>
        /// 工具栏子元素的状态出现变更时调用
        /// </summary>
        public void RefreshUiItemState()
        {
            // Refreshing the module subset first keeps every group below consistent with the
            // current function module.
            CurrentFunctionUiItems = AllUiItems.GetUiItems(EC.BoardApi.CurrentFunctionModule);

            LeftUiItems.Clear();
            // Group keys are DefaultGroup plus a suffix: none for Left, 1 for default tools, 3 for
            // sidebar, 2 for image and 4 for extension. Each group is cleared and refilled in
            // ascending SortHint order.
            CurrentFunctionUiItems.GetUiItems(UiItemExtension.DefaultGroup ?? "").OrderBy(x => x.SortHint).ForEach(x => LeftUiItems.Add(x));

            DefaultToolUiItems.Clear();
            CurrentFunctionUiItems.GetUiItems(UiItemExtension.DefaultGroup + "1").OrderBy(x => x.SortHint).ForEach(x => DefaultToolUiItems.Add(x));

            SidebarUiItems.Clear();
            CurrentFunctionUiItems.GetUiItems(UiItemExtension.DefaultGroup + "3").OrderBy(x => x.SortHint).ForEach(x => SidebarUiItems.Add(x));
            
            UpdateInsideUiItemsByCondition();
        }

        public void UpdateInsideUiItemsByCondition()
        {
            ImageUiItems.Clear();
            CurrentFunctionUiItems.GetUiItems(UiItemExtension.DefaultGroup + "2").OrderBy(x => x.SortHint).ForEach(x => ImageUiItems.Add(x));

            ExtentionUiItems.Clear();
            CurrentFunctionUiItems.GetUiItems(UiItemExtension.DefaultGroup + "4").OrderBy(x => x.SortHint).ForEach(x => ExtentionUiItems.Add(x));

            // With no image items, InsideUiItems is emptied and the extension items stay in
            // ExtentionUiItems.
            if (ImageUiItems.Count == 0)
            {
                InsideUiItems.Clear();
                return;
            }

            // Returns before InsideUiItems is cleared, so it keeps its earlier contents until a
            // width callback is set.
            if (_widthDetection == null) return;

            var (width, buttonUnitWidth) = _widthDetection();

            InsideUiItems.Clear();

            // Only DisplayToolBarItem instances whose Visibility is Visible are counted; other
            // UiItem kinds never reach InsideUiItems.
            List<UiItem> imageItems = ImageUiItems.Where(IsVisible()).ToList();
            List<UiItem> extentionItems = ExtentionUiItems.Where(IsVisible()).ToList();

            // 剩余空间+中心元素的可用空间的长度
            if (width - buttonUnitWidth * (imageItems.Count + extentionItems.Count) < 0)
            {
                // The groups overflow when the visible items need more room than is available.
                // With width 300 and buttons of 60, five items fit exactly, while six need 360 and
                // overflow. Then only the first visible image item stays in ImageUiItems, the rest
                // and the visible extension items move into InsideUiItems, and ExtentionUiItems
                // stays empty. When the items fit, both groups keep all their items, invisible
                // ones too.
                ImageUiItems.Clear();
                ExtentionUiItems.Clear();

                imageItems.Take(1).ForEach(x => ImageUiItems.Add(x));

                List<UiItem> leftToolBarSubItems = imageItems.Skip(1).ToList();

                InsideUiItems.AddRange(leftToolBarSubItems);
                InsideUiItems.AddRange(extentionItems.Where(IsVisible()));
            }
        }

        /// <summary>
        /// A new predicate is returned on each call; it accepts only visible DisplayToolBarItem
        /// instances.
        /// </summary>
        private static Func<UiItem, bool> IsVisible()
        {
            return (UiItem i) =>
                   {
                       if (i is DisplayToolBarItem item
                           && item.Visibility == Visibility.Visible)
                       {
                           return true;
                       }

                       return false;
                   };
        }
    }
}
