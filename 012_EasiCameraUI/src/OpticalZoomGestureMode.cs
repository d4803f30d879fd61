/*
 * Turns input over the camera preview into one of two kinds of zoom and pan: optical zoom and pan
 * on an SC07 camera through the roam manager, or digital zoom and pan of the board through the
 * region calculator. It also turns a double tap or double click on the preview rectangle into a
 * focus point that is sent to the camera. Attach hooks up every handler and takes both helpers
 * from the current SC07 picture controller, and Detach removes them again. Erase, writing and
 * board-mode events keep flags that block gestures while the pen or point eraser is active.
 * ManipulationStarting uses the contact count to decide whether a pen-mode contact is writing or a
 * two-finger gesture.
 */
namespace EasiCamera.UI
{
    using Sytazo.Composition;
    using Sytazo.EasiUI;
    using Sytazo.IO;
    using Sytazo.Linq;
    using Sytazo.Mathematics;
    using Sytazo.Paint;
    using Sytazo.Paint.Framework;
    using Sytazo.Windows.Threading;
    using DirectShowLib;
    using EasiCamera.Business;
    using EasiCamera.Helpers;
    using EasiCamera.Util;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Shapes;
    using WPFMediaKit.DirectShow.MediaPlayers;

    /// <summary>
    /// 光学变焦手势模式
    /// </summary>
    public class OpticalZoomGestureMode : GestureMode
    {
        /// <summary>
        /// Counts taps on the preview for double-tap detection.
        /// </summary>
        private int _countOfTouchDown = 0;
        /// <summary>
        /// Position of the previous tap, relative to the tapped element, compared with the next
        /// tap's position.
        /// </summary>
        private Point _lastTouchDownPoint;
        /// <summary>
        /// Timestamp of the previous touch-down, in the milliseconds that TouchEventArgs.Timestamp
        /// uses.
        /// </summary>
        private int _lastTimeSpan;
        /// <summary>
        /// 是否正在进行触控操作
        /// </summary>
        private bool _isManipulating = false;
        /// <summary>
        /// 相机渲染容器
        /// </summary>
        private FrameworkElement _cameraVisualContainer;

        /// <summary>
        /// Optical zoom and pan controller, taken from the current SC07 picture controller in
        /// Attach; it is null when that controller is of another type.
        /// </summary>
        private Sc07RoamManager _controller = null;

        /// <summary>
        /// 是否正在橡皮擦除
        /// </summary>
        private bool _isErasing;

        /// <summary>
        /// Computes the board's digital zoom and clamps its content offset; it is set and cleared
        /// together with the controller.
        /// </summary>
        private Sc07BoardVisualRegionCalculator _viewRegion;

        /// <summary>
        /// 是否正在书写
        /// </summary>
        private bool _isWritting;

        /// <summary>
        /// 设备数量
        /// </summary>
        private volatile int _deviceCount = 0;

        /// <summary>
        /// 是否正在拖动
        /// </summary>
        private bool _isDragging = false;

        /// <summary>
        /// 上一次的点
        /// </summary>
        private Point _lastPoint;

        public OpticalZoomGestureMode(FrameworkElement associateElement) : base(associateElement)
        {
            ModeType = GestureModeType.OpticalZoom;
        }

        public override void Attach()
        {
            // Only an SC07 camera supports this mode. For any other camera, or when there is no
            // preview, the mode falls back to Normal and attaches no handler. Detach still works
            // in that case, because removing a handler that was never added does nothing.
            var camera = EC.CameraApi.DeviceViewModel.MainPreViewElement?.Camera;
            if (camera == null || camera.IsSpecificVelsatecCamera(VelsatecCameraType.SC07) == false)
            {
                GestureModeController.SwitchGestureMode(GestureModeType.Normal);
                return;
            }
            IsGestureModeEnabled = true;
            AssociateElement.IsManipulationEnabled = true;
            AssociateElement.ManipulationStarting += AssociateElement_ManipulationStarting;
            AssociateElement.ManipulationDelta += AssociateElement_ManipulationDelta;
            AssociateElement.ManipulationCompleted += AssociateElement_ManipulationCompleted;
            AssociateElement.MouseDown += AssociateElement_MouseDown;
            AssociateElement.MouseUp += AssociateElement_MouseUp;
            AssociateElement.MouseWheel += AssociateElement_MouseWheel;

            // 由于有对焦手势，同时有画板手势，所以需要控制书写与手势间的冲突
            Container.Current.Get<Sytazo.EventAggregator>().Subscribe("WritingCompleted", CameraSoftPenMode_WritingCompleted);
            // Erase start and complete toggle _isErasing, which stops ManipulationDelta from
            // acting while erasing.
            EraseEventHelper.EraseStart += EraseEventHelper_EraseStart;
            EraseEventHelper.EraseComplete += EraseEventHelper_EraseComplete;

            // The first Rectangle inside the element is the camera render surface. Tap and click
            // focus is detected only on it, and ConvertFocusPointToInt scales by its size.
            _cameraVisualContainer = VisualHelper.FindVisualDescendant<Rectangle>(AssociateElement);
            _cameraVisualContainer.TouchDown += CameraVisualContainer_TouchDown;
            _cameraVisualContainer.MouseDown += CameraVisualContainer_MouseDown;

            // Board mode changes turn manipulation off for the point eraser and back on otherwise.
            EC.BoardApi.ModeChanged += BoardApi_ModeChanged;

            // Both helpers come from the same SC07 controller and are used by every zoom and pan
            // handler below.
            this._controller = PictureOperateController.CurrentController is Sc07PictureOperateController sc07PictureOperateController ? sc07PictureOperateController.RoamManager : null;
            this._viewRegion = PictureOperateController.CurrentController is Sc07PictureOperateController sc07PictureOperateController1 ? sc07PictureOperateController1.RegionCalculator : null;
        }

        public override void Detach()
        {
            // Hides the zoom slider so it does not stay shown after the mode is left.
            EC.UiService.HideZoomSlider();
            AssociateElement.IsManipulationEnabled = false;
            AssociateElement.ManipulationStarting -= AssociateElement_ManipulationStarting;
            AssociateElement.ManipulationDelta -= AssociateElement_ManipulationDelta;
            AssociateElement.ManipulationCompleted -= AssociateElement_ManipulationCompleted;
            EraseEventHelper.EraseStart -= EraseEventHelper_EraseStart;
            EraseEventHelper.EraseComplete -= EraseEventHelper_EraseComplete;
            Container.Current.Get<Sytazo.EventAggregator>().Unsubscribe("WritingCompleted", CameraSoftPenMode_WritingCompleted);
            AssociateElement.MouseDown -= AssociateElement_MouseDown;
            AssociateElement.MouseUp -= AssociateElement_MouseUp;
            AssociateElement.MouseWheel -= AssociateElement_MouseWheel;

            // Null when Attach returned early because the camera was not an SC07.
            if (_cameraVisualContainer != null)
            {
                _cameraVisualContainer.TouchDown -= CameraVisualContainer_TouchDown;
                _cameraVisualContainer.MouseDown -= CameraVisualContainer_MouseDown;
                _cameraVisualContainer = null;
            }

            EC.BoardApi.ModeChanged -= BoardApi_ModeChanged;

            // Cleared so the next Attach reads both helpers again from whichever controller is
            // current then.
            this._controller = null;
            this._viewRegion = null;
        }

        private void AssociateElement_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // 橡皮擦与画笔状态优先
            if (EC.BoardApi.CurrentMode.Equals(Modes.PointEraserMode) || PenModeProvider.IsPenMode(EC.BoardApi.CurrentMode))
            {
                return;
            }

            // Scale starts at 1, so a zero delta leaves the zoom unchanged.
            double scale = 1f;
            // One wheel notch is 120, so zoomNum is the whole number of notches, with a minimum of
            // 1. A delta of 240 gives 2, and a high-resolution delta of 60 rounds down to 0 and is
            // raised to 1.
            var zoomNum = Math.Abs((e.Delta / 120)) > 0 ? Math.Abs((e.Delta / 120)) : 1;
            const int translateNum = 10;
            // Forward multiplies by 1 + ZoomFactor * notches and backward divides by the same
            // amount, so one notch forward and one back return to the starting scale.
            if (e.Delta > 0)
            {
                // mouse wheel forward 
                scale *= (1f + ReservedValues.ZoomFactor * zoomNum);
            }
            else if (e.Delta < 0)
            {
                // mouse wheel backward
                scale /= (1f + ReservedValues.ZoomFactor * zoomNum);
            }
            EC.UiService.ShowZoomSlider();           // 显示缩放条
            // Digital board zoom is used while the region reports CanZoomIn, or when zooming out
            // after the camera can no longer zoom out. In every other case the camera's optical
            // zoom changes instead.
            if (_viewRegion.CanZoomIn || (e.Delta < 0 && _controller.CanZoomOut == false))
            {
                 _viewRegion.Zoom(scale);
                // Validates the offset again with no movement, so the board stays in bounds at the
                // new scale.
                EC.BoardApi.Board.ContentOffset = _viewRegion.ValidateBoardOffset(0, 0);
            }
            else
            {
                // Optical zoom moves 10 per notch from the current zoom scale. For example, at 100
                // a delta of -240 targets 100 - 10 * 2 = 80.
                zoomNum = e.Delta < 0 ? -zoomNum : zoomNum;
                _controller.ZoomToTaretRatio(EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.CurrentZoomScale + translateNum * zoomNum);
            }
        }

        private void AssociateElement_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing capture raises LostMouseCapture, which unhooks the move handler and stops
            // the controller's translation.
            _isDragging = false;
            AssociateElement.ReleaseMouseCapture();
        }

        private void AssociateElement_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Hidden on every press, even when pen or eraser mode then ignores the press.
            EC.UiService.HideZoomSlider();
            // 橡皮擦与画笔状态优先
            if (EC.BoardApi.CurrentMode.Equals(Modes.PointEraserMode) || PenModeProvider.IsPenMode(EC.BoardApi.CurrentMode))
            {
                return;
            }

            _isDragging = true;
            // Capture keeps move events coming while the pointer is outside the element. MouseMove
            // and LostMouseCapture are hooked for each drag and unhooked in the lost-capture
            // handler.
            AssociateElement.CaptureMouse();
            _lastPoint = e.GetPosition(AssociateElement);
            AssociateElement.MouseMove += AssociateElement_MouseMove;
            AssociateElement.LostMouseCapture += AssociateElement_LostMouseCapture;
            // Paired with StopTranslating in the lost-capture handler.
            _controller.StartTranslating();
        }

        private void AssociateElement_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // 橡皮擦与画笔状态优先
            if (EC.BoardApi.CurrentMode.Equals(Modes.PointEraserMode) || PenModeProvider.IsPenMode(EC.BoardApi.CurrentMode))
            {
                return;
            }
            // Ends the drag started in the mouse-down handler.
            _isDragging = false;
            AssociateElement.MouseMove -= AssociateElement_MouseMove;
            AssociateElement.LostMouseCapture -= AssociateElement_LostMouseCapture;
            _controller.StopTranslating();
        }

        private void AssociateElement_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging)
            {
                var point = e.GetPosition(this.AssociateElement);
                // Movement since the previous move event; _lastPoint is updated at the end, so
                // each event passes on only its own step.
                var deltaValue = point - _lastPoint;
                // 局部放大无边界
                if (_viewRegion.CanZoomIn || _controller.CanZoomOut == false)
                {
                    // In this case the whole step pans the board, with the offset clamped by the
                    // region.
                    EC.BoardApi.Board.ContentOffset = _viewRegion.ValidateBoardOffset(deltaValue.X, deltaValue.Y);
                }
                else
                {
                    // The camera pans first. On each axis that moved, if the controller reports a
                    // limit in either direction, the same step also moves the board, so the board
                    // takes up motion beyond the camera's range.
                    _controller.Translating(deltaValue.X, deltaValue.Y);
                    if (!Nearly.Equals(deltaValue.Y, 0))
                    {
                        if (_controller.CanMoveDown == false || _controller.CanMoveUp == false)
                        {
                            EC.BoardApi.Board.ContentOffset = _viewRegion.ValidateBoardOffset(0, deltaValue.Y);
                        }
                    }

                    if (!Nearly.Equals(deltaValue.X, 0))
                    {
                        if (_controller.CanMoveLeft == false || _controller.CanMoveRight == false)
                        {
                            EC.BoardApi.Board.ContentOffset = _viewRegion.ValidateBoardOffset(deltaValue.X, 0);
                        }
                    }
                }
                _lastPoint = e.GetPosition(this.AssociateElement);
            }
        }

        private void CameraSoftPenMode_WritingCompleted(object sender, EventArgs e)
        {
            // A finished stroke clears the writing flag and the contact count gathered by
            // ManipulationStarting, so the next contact is classified afresh.
            _isWritting = false;
            _deviceCount = 0;
        }

        private void EraseEventHelper_EraseComplete(object sender, EraseCompleteEventArgs e)
        {
            _isErasing = false;
        }

        private void EraseEventHelper_EraseStart(object sender, EraseStartEventArgs e)
        {
            _isErasing = true;
        }

        /// <summary>
        /// 画笔模式更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BoardApi_ModeChanged(object sender, ModeChangeEventArgs e)
        {
            AssociateElement.IsManipulationEnabled = true;
            // Manipulation is turned back on at every mode change and turned off only for the
            // point eraser.
            if (e.NewValue.Equals(Modes.PointEraserMode))
            {
                AssociateElement.IsManipulationEnabled = false;
            }
        }

        /// <summary>
        /// 相机渲染容器的鼠标按下事件
        /// </summary>
        /// <param name="sender">事件对象</param>
        /// <param name="e">鼠标参数</param>
        private void CameraVisualContainer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!CanFocus())
            {
                return;
            }

            if (!(sender is FrameworkElement touchTargetElement))
            {
                return;
            }

            // Only the second click of a double click sets focus; single clicks and triple clicks
            // are ignored.
            if (e.ClickCount == 2)
            {
                FocusOnTargetPoint(touchTargetElement, e.GetPosition(touchTargetElement));
            }
        }

        /// <summary>
        /// 相机渲染容器的触控按下事件
        /// </summary>
        /// <param name="sender">事件对象</param>
        /// <param name="e">触控参数</param>
        private void CameraVisualContainer_TouchDown(object sender, TouchEventArgs e)
        {
            if (!CanFocus())
            {
                return;
            }

            if (!(sender is FrameworkElement touchTargetElement))
            {
                return;
            }

            Point touchDownPoint = e.GetTouchPoint(touchTargetElement).Position;
            // Touch has no click count, so a double tap is detected here. It is a tap within the
            // system double-click time of the previous tap and less than 30 pixels away from it.
            this._countOfTouchDown++;
            if (this._countOfTouchDown >= 2)
            {
                if ((e.Timestamp - this._lastTimeSpan) <= System.Windows.Forms.SystemInformation.DoubleClickTime)
                {
                    if (MathUtility.PixelDistance(touchDownPoint, this._lastTouchDownPoint) < 30)
                    {
                        FocusOnTargetPoint(touchTargetElement, touchDownPoint);
                    }

                    // Set to 1, not 0, so this tap can pair with the next one. A pair that is too
                    // slow leaves the count growing, and the next tap is again compared with this
                    // one.
                    this._countOfTouchDown = 1;
                }
            }

            // Stored for every tap, including the first tap and any tap that triggered focus.
            this._lastTimeSpan = e.Timestamp;
            this._lastTouchDownPoint = touchDownPoint;
        }

        /// <summary>
        /// 判断是否可以对焦
        /// </summary>
        /// <returns>是否可以对焦</returns>
        private bool CanFocus()
        {
            // Focus is refused during a manipulation and in pen or point-eraser mode; otherwise
            // the result follows IsGestureModeEnabled.
            bool flag = this._isManipulating;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                flag = EC.BoardApi.CurrentMode.Equals(Modes.PointEraserMode) || PenModeProvider.IsPenMode(EC.BoardApi.CurrentMode);
                if (flag)
                {
                    result = false;
                }
                else
                {
                    result = this.IsGestureModeEnabled;
                }
            }
            return result;
        }

        /// <summary>
        /// 对目标点进行对焦方法
        /// </summary>
        /// <param name="touchTargetElement">触控摄像头相机渲染容器</param>
        /// <param name="touchPoint">对焦点</param>
        private void FocusOnTargetPoint(FrameworkElement touchTargetElement, Point touchPoint)
        {
            // Existing adorners on the element are removed so only the newest focus marker shows.
            // GetAdorners returns null when there are none, hence the null check.
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(touchTargetElement);
            var adorners = adornerLayer.GetAdorners(touchTargetElement);
            adorners?.ForEach(x =>
            {
                adornerLayer.Remove(x);
            });

            // The point is packed into one integer and sent to the camera as the
            // BacklightCompensation video property, with a custom input type.
            var value = this.ConvertFocusPointToInt(touchPoint);
            adornerLayer.Add(new FocusAdorner(touchTargetElement, touchPoint));

            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.BacklightCompensation, value, InputValueType.Custom);
        }

        /// <summary>
        /// 把2D点专为int值的方法
        /// </summary>
        /// <param name="p">焦点位置</param>
        /// <returns>由焦点位置转换而来的对焦值</returns>
        private int ConvertFocusPointToInt(Point p)
        {
            int result;
            try
            {
                // Each coordinate is scaled to 0–256 of the container's size and capped at 255 so
                // it fits one byte. At the centre of a 640-wide container, x is 320 / 640 * 1024 /
                // 4 = 128.
                ushort x = (ushort)Math.Min(255.0, p.X / this._cameraVisualContainer.ActualWidth * 1024.0 / 4.0);
                ushort y = (ushort)Math.Min(255.0, p.Y / this._cameraVisualContainer.ActualHeight * 1024.0 / 4.0);
                // On a little-endian machine the first byte of each array is the low byte, so
                // valueBytes holds x then y and the result is x + 256 * y. The centre point gives
                // 128 + 256 * 128 = 32896.
                byte[] xBytes = BitConverter.GetBytes(x);
                byte[] yBytes = BitConverter.GetBytes(y);
                byte[] valueBytes = new byte[2];
                Array.Copy(xBytes, 0, valueBytes, 0, 1);
                Array.Copy(yBytes, 0, valueBytes, 1, 1);
                var value = BitConverter.ToUInt16(valueBytes, 0);
                Log.Info($"Origin ponit is {p}, ConvertedPoint—x:{x}, y:{y}, input final value is {value}");
                result = value;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
                // -1 is returned on any exception, and FocusOnTargetPoint passes it on as it is.
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// 当完成操作时调用
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">参数</param>
        private void AssociateElement_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Ends the gesture started in ManipulationStarting: it stops the controller's
            // translation and resets the writing state and the contact count.
            _isManipulating = false;
            _controller.StopTranslating();
            EC.UiService.HideZoomSlider();

            _isWritting = false;
            _deviceCount = 0;

            // Pops the mode stashed by WritingGestureControl for a two-finger pen gesture; this
            // pop runs after every manipulation.
            Modes.Pop();
        }

        /// <summary>
        /// 操作发生变化时调用
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void AssociateElement_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // 橡皮擦状态下不响应手势
            if (AssociateElement.IsManipulationEnabled && base.IsGestureModeEnabled && !this._isErasing)
            {
                // Set here as well as in ManipulationStarting, and cleared in
                // ManipulationCompleted, so CanFocus rejects taps during the gesture.
                _isManipulating = true;
                // 单个点或者小于缩小比例1
                if (_viewRegion.CanZoomIn == true || (e.DeltaManipulation.Scale.X < 1 && !_controller.CanZoomOut)) // 放大或者缩小
                {
                    // 设置画板手势活动
                    this.BoardVisualTransform(e);
                }
                else
                {
                    // Otherwise the camera zooms optically by the pinch's horizontal scale factor
                    // and then pans. On any axis where the camera has reached a limit, the board
                    // pans too, as in the mouse-move handler.
                    EC.UiService.ShowZoomSlider();
                    // 缩放
                    _controller.Zoom(e.DeltaManipulation.Scale.X);
                    var deltaX = e.DeltaManipulation.Translation.X;
                    var deltaY = e.DeltaManipulation.Translation.Y;
                    _controller.Translating(deltaX, deltaY);
                    if (!Nearly.Equals(deltaY, 0))
                    {
                        if (_controller.CanMoveDown == false || _controller.CanMoveUp == false)
                        {
                            EC.BoardApi.Board.ContentOffset = _viewRegion.ValidateBoardOffset(0, deltaY);
                        }
                    }

                    if (!Nearly.Equals(deltaX, 0))
                    {
                        if (_controller.CanMoveLeft == false || _controller.CanMoveRight == false)
                        {
                            EC.BoardApi.Board.ContentOffset = _viewRegion.ValidateBoardOffset(deltaX, 0);
                        }
                    }
                }
                // Marked handled only when the gesture was acted on.
                e.Handled = true;
            }
        }

        /// <summary>
        /// 画板变换
        /// </summary>
        /// <param name="e">手势参数</param>
        private void BoardVisualTransform(ManipulationDeltaEventArgs e)
        {
            EC.UiService.ShowZoomSlider();
            // The board zoom uses only the horizontal scale factor, and the translation is clamped
            // by ValidateBoardOffset.
            _viewRegion.Zoom(e.DeltaManipulation.Scale.X);
            EC.BoardApi.Board.ContentOffset = _viewRegion.ValidateBoardOffset(e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y);
        }

        /// <summary>
        /// 操作开始时触发
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">参数</param>
        private void AssociateElement_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Counts contacts since the last completed manipulation or finished stroke; the
            // delayed check in WritingGestureControl reads this count.
            this._deviceCount++;
            // 解决双指 -单指模式 -双指时，准备进入无模式的问题。
            WritingGestureControl(e);
            // 手势模式
            if (AssociateElement.IsManipulationEnabled && base.IsGestureModeEnabled)
            {
                //- 设置操作类型
                e.Mode = (ManipulationModes.TranslateX | ManipulationModes.TranslateY | ManipulationModes.Scale);
                // The parent is the reference frame for deltas when it is a FrameworkElement;
                // otherwise the element itself is used.
                e.ManipulationContainer = AssociateElement.Parent as FrameworkElement ?? AssociateElement;
                e.Handled = true;
                _isManipulating = true;
                // Paired with StopTranslating in ManipulationCompleted.
                _controller.StartTranslating();
            }
        }

        /// <summary>
        /// 有书写控制手势
        /// </summary>
        /// <param name="e"></param>
        private void WritingGestureControl(ManipulationStartingEventArgs e)
        {
            // 书写模式，设备数量大于1 且没有开始书写
            if (PenModeProvider.IsPenMode(EC.BoardApi.CurrentMode))
            {
                // 橡皮擦模式跳过
                if (this._isErasing || this._isWritting)
                {
                    // A contact that arrives during erasing, or after writing has begun, is left
                    // to the pen or the eraser.
                    return;
                }

                // Two or more contacts in pen mode form a gesture. Manipulation stays on and the
                // board switches to an invisible no-mode until ManipulationCompleted pops it.
                if (e.Manipulators.Count() > 1 && this._isWritting == false)
                {
                    AssociateElement.IsManipulationEnabled = true;
                    Modes.Stash(Modes.UnvisibleNoMode);
                }
                else
                {
                    // A single contact is treated as writing, so manipulation is turned off. If
                    // more contacts have arrived by the delayed check (50), writing is marked as
                    // begun, so later fingers return early above instead of starting a gesture.
                    AssociateElement.IsManipulationEnabled = false;
                    DispatcherTask.Start(50, () =>
                    {
                        if (_deviceCount > 1)
                        {
                            this._isWritting = true;
                        }
                    });
                }
            }
        }
    }
}
