/*
 * Lets the ListBoxItem containers of an ItemsControl be dragged with the mouse or touch. A press
 * records which container was hit and where. A move starts a drag once the pointer has moved past
 * the system minimum drag distance, and only if it is still over that same container. For touch
 * inside a ScrollViewer, the direction of the move decides between dragging the item and letting
 * the viewer pan. Panning is switched off for the duration of a drag. A drag shows a
 * DragDropWindow centred on the cursor, puts that window into the drag data as its thumbnail, and
 * runs DoDragDrop. DoDragDrop blocks until the drop, and cleanup follows it.
 */
namespace Sytazo.Windows.Interactions {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using System.Windows.Media;

    public class ItemsDragBehavior : Behavior<ItemsControl> {
        /// <summary>
        /// 视图偏移比例(相对于x轴)
        /// </summary>
        public float OffsetRatio {
            // The threshold for the ratio |offset.Y / offset.X| in the touch-in-ScrollViewer case.
            // Below it the item is dragged; at or above it the gesture pans.
            get { return this._offsetRatio; }
            set { this._offsetRatio = value; }
        }

        // 视图偏移比例
        private float _offsetRatio = 1.5f;

        // 是否在平移的状态
        private bool _isPanning;

        // 单击点
        private Point _deviceDownPosition;

        // 单击的项
        private DependencyObject _clickedItem;

        // 拖拽的提示视图
        private DragDropWindow _dragDropWindow;

        // 是否从被拖动的控件中获取拖放数据
        public bool IsGetDataFromDraggedItemsControl;

        // 是否在拖拽的状态
        private bool _isDragging;

        #region Overrides of Behavior
        /// <summary>
        /// Called after the behavior is attached to an AssociatedObject.
        /// </summary>
        /// <remarks>
        /// Override this to hook up functionality to the AssociatedObject.
        /// </remarks>
        protected override void OnAttached() {
            // Preview events tunnel down from the items control, so these handlers see input
            // before the items and any ScrollViewer inside it.
            base.OnAttached();

            this.AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
            this.AssociatedObject.PreviewMouseMove += AssociatedObject_PreviewMouseMove;
            this.AssociatedObject.PreviewMouseUp += AssociatedObject_PreviewMouseUp;
            this.AssociatedObject.PreviewTouchDown += AssociatedObject_PreviewTouchDown;
            this.AssociatedObject.PreviewTouchMove += AssociatedObject_PreviewTouchMove;
            this.AssociatedObject.PreviewTouchUp += AssociatedObject_PreviewTouchUp;
        }

        /// <summary>
        /// Called when the behavior is being detached from its AssociatedObject, but before it has actually occurred.
        /// </summary>
        /// <remarks>
        /// Override this to unhook functionality from the AssociatedObject.
        /// </remarks>
        protected override void OnDetaching() {
            base.OnDetaching();
            // Removes exactly the six handlers added in OnAttached.
            this.AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
            this.AssociatedObject.PreviewMouseMove -= AssociatedObject_PreviewMouseMove;
            this.AssociatedObject.PreviewMouseUp -= AssociatedObject_PreviewMouseUp;
            this.AssociatedObject.PreviewTouchDown -= AssociatedObject_PreviewTouchDown;
            this.AssociatedObject.PreviewTouchMove -= AssociatedObject_PreviewTouchMove;
            this.AssociatedObject.PreviewTouchUp -= AssociatedObject_PreviewTouchUp;

        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// 鼠标键按下
        /// </summary>
        private void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // 标记鼠标按下点
            DevcieDownHandler(sender, e);
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        private void AssociatedObject_PreviewMouseMove(object sender, MouseEventArgs e) {
            // Moves with the left button released never start a drag. Moves with it held still
            // need a matching _clickedItem from a prior press.
            if (e.LeftButton == MouseButtonState.Pressed) {
                // 尝试拖拽
                TryToDrag(sender, e);
            }
        }

        /// <summary>
        /// 鼠标键松开
        /// </summary>
        private void AssociatedObject_PreviewMouseUp(object sender, MouseEventArgs e) {
            // With _clickedItem null, TryToDrag's equality test fails for every container, so a
            // drag needs a fresh press.
            this._clickedItem = null;
        }

        /// <summary>
        /// 触点按下
        /// </summary>
        private void AssociatedObject_PreviewTouchDown(object sender, TouchEventArgs e) {
            DevcieDownHandler(sender, e);
        }

        /// <summary>
        /// 触点移动
        /// </summary>
        private void AssociatedObject_PreviewTouchMove(object sender, TouchEventArgs e) {
            // Touch moves can start a drag until one passes the drag distance. After that, either
            // _isDragging or _isPanning stays set until touch up, so a gesture decides its mode
            // once.
            if (!_isDragging && !_isPanning) {
                TryToDrag(sender, e);
            }
        }

        /// <summary>
        /// 触点松开
        /// </summary>
        private void AssociatedObject_PreviewTouchUp(object sender, TouchEventArgs e) {
            // Touch up resets the per-gesture mode flags. The next touch can then decide again
            // between dragging and panning.
            _clickedItem = null;
            _isDragging = false;
            _isPanning = false;
        }

        // 单击处理
        private void DevcieDownHandler(object sender, InputEventArgs args) {
            // [修复] items 中只有少数几项可以被拖动
            HitTestResult hitTestResult = VisualTreeHelper.HitTest(this.AssociatedObject, GetInputPosition(args, this.AssociatedObject));
            // A press that hits nothing, or that hits outside a ListBoxItem, returns before
            // assigning. Any earlier _clickedItem and press position stay as they were.
            if (hitTestResult == null) {
                return;
            }

            // 获取单击的项
            FrameworkElement item = ((ItemsControl)sender).ContainerFromElement(hitTestResult.VisualHit) as FrameworkElement;

            if (!(item is ListBoxItem)) {
                return;
            }

            this._clickedItem = item;
            // The position is recorded relative to the item. TryToDrag measures its offset in the
            // same item coordinates.
            this._deviceDownPosition = GetInputPosition(args, item);
        }

        // 可以的话直接拖拽
        private void TryToDrag(object sender, InputEventArgs args) {
            // The window stays set for the whole of StartDrag, including the blocking DoDragDrop,
            // so moves during a drag cannot start a second one.
            if (this._dragDropWindow != null) {
                // 已经有正在拖拽的line了
                return;
            }

            // 判断被点中的item是否可以被拖拽
            HitTestResult hitTestResult = VisualTreeHelper.HitTest(this.AssociatedObject, GetInputPosition(args, this.AssociatedObject));
            if (hitTestResult == null) {
                return;
            }

            ItemsControl itemsControl = (ItemsControl)sender;

            FrameworkElement item = ((ItemsControl)sender).ContainerFromElement(hitTestResult.VisualHit) as FrameworkElement;

            // 只能拖ListBoxItem
            if (!(item is ListBoxItem) || !item.Equals(this._clickedItem)) {
                return;
            }

            // [修复] 非展开Expander中的项也能拖拽
            Expander expander = item.VisualAncestor<Expander>();
            // An item inside a collapsed Expander may still be hit-testable, so it is rejected
            // here.
            if (expander != null && expander.IsExpanded == false) {
                return;
            }

            // 偏移量
            Point newPosition = GetInputPosition(args, item);
            Vector offset = newPosition - this._deviceDownPosition;

            // A drag starts as soon as either axis reaches its system minimum. For example, if
            // both minimums were 4, an offset of (3, 5) would qualify and (3, 3) would not.
            if (Math.Abs(offset.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(offset.Y) < SystemParameters.MinimumVerticalDragDistance) {
                // 没有超过最小触发距离
                return;
            }

            // [修复] 触点拖拽处于容器操作时容器不平移

            // 只在触点移动时进行特殊处理
            if (args.GetType() == typeof(TouchEventArgs)) {
                // Set before the direction is decided, so the touch-move handler stops calling
                // TryToDrag for the rest of this gesture whichever way it goes.
                this._isDragging = true;
                // 属于滚动视图
                ScrollViewer svVisualAncestor = item.VisualAncestor<ScrollViewer>();
                if (svVisualAncestor != default(ScrollViewer)) {
                    // Both values are saved because the drag branch changes them and the finally
                    // block puts them back. With the default OffsetRatio of 1.5, an offset of (10,
                    // 12) gives a ratio of 1.2 and drags; (4, 12) gives 3 and pans. An X of 0
                    // gives an infinite ratio and pans.
                    PanningMode panningMode = svVisualAncestor.PanningMode;
                    bool isEnabled = item.IsEnabled;

                    // 偏移量的比率小于指定参数时拖动项
                    // 大于指定参数时进行滚动
                    if (Math.Abs(offset.Y / offset.X) < OffsetRatio) {
                        // 滚动完成前,取消滚动视图的拖动操作
                        svVisualAncestor.PanningMode = PanningMode.None;

                        //滚动视图内部项也会收到拖动事件
                        item.IsEnabled = false;

                        // 获取拖动项数据,若有必要,先选中.
                        if (IsGetDataFromDraggedItemsControl && item.Equals(_clickedItem)) {
                            ListBox lbItem = itemsControl as ListBox;
                            // Only multi-selection lists have the dragged item added to the
                            // selection; a single-selection list keeps its current selection.
                            if (lbItem != null && lbItem.SelectionMode != SelectionMode.Single) {
                                (item as ListBoxItem).IsSelected = true;
                            }
                        }
                        // StartDrag returns only after the drop, so panning stays off and the item
                        // stays disabled for the whole drag. The finally block restores both even
                        // if the drag throws.
                        try {
                            // 关于拖放数据加入： 当拖放的数据可能会动态修改原始Item集合的时候 用事件内参sender是不够的（SendingSource 不是Container），需要传入父容器
                            if (IsGetDataFromDraggedItemsControl) {
                                StartDrag(item, itemsControl);

                            }
                            else {
                                StartDrag(item);

                            }
                        }
                        finally {
                            // [修复] 滚动视图导致此值为 false,引起程序崩溃

                            // 还原滚动视图的拖动操作
                            svVisualAncestor.PanningMode = panningMode;
                            item.IsEnabled = isEnabled;
                        }
                    }
                    else {
                        // 切换到滚动状态,不能拖拽
                        this._isPanning = true;
                    }
                    // In a ScrollViewer, touch ends here whether it drags or pans. Touch outside
                    // any ScrollViewer falls through to the same path as the mouse.
                    return;
                }
            }

            // 鼠标拖动Item，无ScrollViewer,同样需要更新IsSelected状态

            if (IsGetDataFromDraggedItemsControl && item.Equals(_clickedItem)) {
                ListBox lbItem = itemsControl as ListBox;
                if (lbItem != null && lbItem.SelectionMode != SelectionMode.Single) {
                    (item as ListBoxItem).IsSelected = true;
                }
            }
            // Passing the items control rather than the item lets GetDragData build the data from
            // the control's DataContext.
            if (IsGetDataFromDraggedItemsControl) {
                StartDrag(item, itemsControl);
                return;
            }
            StartDrag(item);
        }

        #endregion

        #region Drag And Drop
        // 开始拖拽项
        private void StartDrag(FrameworkElement draggedItem) {
            // Both handlers are attached to the item for this drag only and removed once
            // DoDragDrop returns. QueryContinueDrag fires repeatedly while dragging, and each call
            // moves the preview window.
            DragDrop.AddPreviewQueryContinueDragHandler(draggedItem, OnQueryContinueDrag);
            DragDrop.AddGiveFeedbackHandler(draggedItem, OnGiveFeedback);

            // 初始化提示窗口的样式
            this._dragDropWindow = this.CreateDragDropWindow(draggedItem);
            // With the default CreateDragDropWindow, the content is the rectangle sized to the
            // item, so both gaps are 0. A subclass that returns a larger preview gets a non-zero
            // shift.
            FrameworkElement previewItem = (FrameworkElement)this._dragDropWindow.Content;

            // [修复] 移动鼠标至item边缘后 item 不显示
            double hGap = previewItem.Width - draggedItem.ActualWidth;
            double vGap = previewItem.Height - draggedItem.ActualHeight;
            // The stored press position shifts by half the size difference. For example, a
            // 120-wide preview of a 100-wide item shifts X by 10.
            this._deviceDownPosition.Offset(hGap / 2, vGap / 2);
            // The window is positioned before Show so that it first appears under the cursor
            // rather than at a default location.
            this.UpdateWindowLocation();
            this._dragDropWindow.Show();

            // A null result from GetDragData falls back to an empty DataObject, so the thumbnail
            // can always be attached.
            DataObject dragData = GetDragData(draggedItem) ?? new DataObject();
            // The preview window goes into the drag data. A drop target can retrieve it with
            // GetThumbnail and call Dispose to run its closing animation.
            dragData.SetThumbnail(this._dragDropWindow);

            // Blocks until the drop or cancel. The lines after it run only once the drag is over.
            DragDrop.DoDragDrop(draggedItem, dragData, DragDropEffects.All);

            // A window that a drop target has already started disposing is left alone so its
            // animation can finish. Otherwise it closes here.
            if (this._dragDropWindow != null && !this._dragDropWindow.IsDisposing) {
                this._dragDropWindow.Close();
            }

            // Clearing the field lets the next TryToDrag start a new drag.
            this._dragDropWindow = null;
            DragDrop.RemovePreviewQueryContinueDragHandler(draggedItem, OnQueryContinueDrag);
            DragDrop.RemoveGiveFeedbackHandler(draggedItem, OnGiveFeedback);
        }

        // 开始拖拽项
        private void StartDrag(FrameworkElement draggedItem, ItemsControl itemsControl) {
            // Same steps as the single-argument overload, except that the drag data comes from the
            // items control instead of the dragged item.
            DragDrop.AddPreviewQueryContinueDragHandler(draggedItem, OnQueryContinueDrag);
            DragDrop.AddGiveFeedbackHandler(draggedItem, OnGiveFeedback);

            // 初始化提示窗口的样式
            this._dragDropWindow = this.CreateDragDropWindow(draggedItem);
            FrameworkElement previewItem = (FrameworkElement)this._dragDropWindow.Content;

            // [修复] 移动鼠标至item边缘后 item 不显示
            double hGap = previewItem.Width - draggedItem.ActualWidth;
            double vGap = previewItem.Height - draggedItem.ActualHeight;
            this._deviceDownPosition.Offset(hGap / 2, vGap / 2);
            this.UpdateWindowLocation();
            this._dragDropWindow.Show();

            // itemsControl is a FrameworkElement, so the default GetDragData uses the control's
            // DataContext.
            DataObject dragData = GetDragData(itemsControl) ?? new DataObject();
            dragData.SetThumbnail(this._dragDropWindow);

            DragDrop.DoDragDrop(draggedItem, dragData, DragDropEffects.All);

            if (this._dragDropWindow != null && !this._dragDropWindow.IsDisposing) {
                this._dragDropWindow.Close();
            }

            this._dragDropWindow = null;
            DragDrop.RemovePreviewQueryContinueDragHandler(draggedItem, OnQueryContinueDrag);
            DragDrop.RemoveGiveFeedbackHandler(draggedItem, OnGiveFeedback);
        }
        #endregion

        #region Sub-Process
        // 获取指针位置
        private Point GetInputPosition(InputEventArgs args, UIElement element) {
            Point position = new Point();
            Type type = args.GetType();

            // Exact type matches, so for any other argument type the method returns (0,0).
            // MouseButtonEventArgs derives from MouseEventArgs, so the cast is valid for both.
            if (type == typeof(MouseEventArgs) || type == typeof(MouseButtonEventArgs)) {
                position = ((MouseEventArgs)args).GetPosition(element);
            }
            else if (type == typeof(TouchEventArgs)) {
                position = ((TouchEventArgs)args).GetTouchPoint(element).Position;
            }
            return position;
        }

        private void OnGiveFeedback(object sender, GiveFeedbackEventArgs args) {
            // Turns off WPF's default drag cursors and marks the event handled, so no other
            // handler changes the cursor during this drag.
            args.UseDefaultCursors = false;
            args.Handled = true;
        }

        private void OnQueryContinueDrag(object sender, QueryContinueDragEventArgs e) {
            // Only moves the preview window. The drag's Action is left unchanged, so WPF's usual
            // continue, drop and cancel decisions still apply.
            UpdateWindowLocation();
        }

        // 创建拖拽窗口
        protected virtual DragDropWindow CreateDragDropWindow(FrameworkElement draggedItem) {
            // Always uses the VisualBrush form, so the item stays in its list and the window shows
            // a painted copy. Subclasses can override this to supply another preview.
            DragDropWindow window = new DragDropWindow(draggedItem, true);

            return window;
        }

        // 获取拖拽数据
        protected virtual DataObject GetDragData(FrameworkElement draggedItem) {
            DataObject dataObject = new DataObject();
            // SetData with a single object stores it under that object's type name as the format.
            dataObject.SetData(draggedItem.DataContext);
            return dataObject;
        }

        // 根据鼠标位置，更新拖拽窗口位置
        private void UpdateWindowLocation() {

            Point mousePosition;
            Sytazo.Windows.Native.Win32.Point point = default(Sytazo.Windows.Native.Win32.Point);

            if (this._dragDropWindow != null) {
                mousePosition = new Point();
                FrameworkElement content = (FrameworkElement)this._dragDropWindow.Content;
                var dpi = this._dragDropWindow.GetSystemDpi();


                // GetCursorPos returns physical pixels. Multiplying by 96 and dividing by the DPI
                // converts to WPF units, and subtracting half the content size centres the window
                // on the cursor. For example, a cursor X of 1500 at 144 DPI with content 100 wide
                // gives 1500 × 96 / 144 − 50 = 950. If the call fails, mousePosition stays (0,0)
                // and the window moves to the top-left corner.
                if (Sytazo.Windows.Native.Win32.GetCursorPos(out point)) {
                    mousePosition.X = (double)(point.X * 96) / dpi.X - content.Width / 2;
                    mousePosition.Y = (double)(point.Y * 96) / dpi.Y - content.Height / 2;
                }

                this._dragDropWindow.Left = mousePosition.X;
                this._dragDropWindow.Top = mousePosition.Y;
            }
        }
        #endregion
    }
}
