/*
 * The default gesture mode: on attach it hooks mouse and touch presses on the first Rectangle
 * found under the associated element, and a double click or double tap there focuses the camera on
 * that point. A mouse double click is read from ClickCount, while a double tap is detected by hand
 * from a tap counter and the previous tap's timestamp and position. Focusing runs only outside
 * point-eraser and pen modes, and only when the main preview camera is an SC31. The point is
 * scaled to 0–255 per axis, packed into one 16-bit value and set once through
 * BacklightCompensation.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;
using Sytazo.IO;
using Sytazo.Paint.Framework;
using DirectShowLib;
using WPFMediaKit.DirectShow.MediaPlayers;
using EasiCamera.Util;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace EasiCamera
{
    public class NormalGestureMode : GestureMode
    {
        private FrameworkElement _cameraVisualContainer;

        /// <summary>
        /// Tap state kept across TouchDown events: the taps in the current sequence, the previous
        /// tap's position and its Timestamp in milliseconds.
        /// </summary>
        private int _countOfTouchDown;
        private Point _lastTouchDownPoint;
        private int _lastTimeSpan;

        public NormalGestureMode(FrameworkElement associateElement) : base(associateElement)
        {
            ModeType = GestureModeType.Normal;
        }

        public override void Attach()
        {
            //摄像头画面的最外层容器
            _cameraVisualContainer = AssociateElement.FindVisualDescendant<Rectangle>();
            // With no Rectangle found, no handlers are hooked and the mode stays inert.
            if (_cameraVisualContainer != null)
            {
                _cameraVisualContainer.TouchDown += CameraVisualContainer_TouchDown;
                _cameraVisualContainer.MouseDown += CameraVisualContainer_MouseDown;
            }
        }

        public override void Detach()
        {
            if (_cameraVisualContainer != null)
            {
                _cameraVisualContainer.TouchDown -= CameraVisualContainer_TouchDown;
                _cameraVisualContainer.MouseDown -= CameraVisualContainer_MouseDown;
                // Resetting the container makes the next Attach search again; ConvertToBytes reads
                // its size, which is only reached from handlers hooked while it is set.
                _cameraVisualContainer = null;
            }
        }

        /// <summary>
        /// 鼠标双击事件辅助摄像头自动对焦
        /// </summary>
        private void CameraVisualContainer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!CanFocus()) return;

            var touchTargetElement = sender as FrameworkElement;
            if (touchTargetElement == null) return;

            // ClickCount is 2 on the second press of a double click; a triple click reports 3 and
            // does not focus.
            if (e.ClickCount == 2)
            {
                FocusOnTargetPoint(touchTargetElement, e.GetPosition(touchTargetElement));
            }
        }

        /// <summary>
        /// 触摸屏双击事件辅助摄像头自动对焦
        /// </summary>
        private void CameraVisualContainer_TouchDown(object sender, TouchEventArgs e)
        {
            if (!CanFocus()) return;

            var touchTargetElement = sender as FrameworkElement;
            if (touchTargetElement == null) return;

            //获取触摸的目标点
            var p = e.GetTouchPoint(touchTargetElement).Position;

            //触发触摸数 +1
            _countOfTouchDown++;

            //触发了2下以上（双击事件），并且两次触摸的间隔时间小于最大双击时间
            if (_countOfTouchDown >= 2 && e.Timestamp - _lastTimeSpan <= System.Windows.Forms.SystemInformation.DoubleClickTime)
            {
                //并且两次触摸的点不足30个像素
                if (p.PixelDistance(_lastTouchDownPoint) < 30)
                {
                    FocusOnTargetPoint(touchTargetElement, p);
                }

                //等下一次触摸进行2次触摸位置和时间的比较
                _countOfTouchDown = 1;
            }

            //如果2次触摸的时间间隔超过双击最大间隔时间，重启计算。
            _lastTimeSpan = e.Timestamp;

            // A slow second tap leaves the count at 2, so the next tap is still compared against
            // this one.
            _lastTouchDownPoint = p;
        }

        private bool CanFocus()
        {
            // Returns false in point-eraser mode, in any pen mode, or when the current camera does
            // not support focusing.
            if (EC.BoardApi.CurrentMode.Equals(Modes.PointEraserMode) || PenModeProvider.IsPenMode(EC.BoardApi.CurrentMode) ||
                !IsCameraNeedFocus()) return false;

            return true;
        }

        /// <summary>
        /// 判断当前路摄像头是否支持摄像头自动对焦
        /// </summary>
        /// <returns>是否需要自动对焦</returns>
        private bool IsCameraNeedFocus()
        {
            var camera = EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera;
            // A null preview camera counts as no focus support.
            return camera != null && camera.IsSc31Camera();
        }

        private void FocusOnTargetPoint(FrameworkElement touchTargetElement, Point touchPoint)
        {
            EC.UiService.ShowFocusCursor(touchTargetElement, touchPoint);

            // If the conversion throws, -1 is logged and passed on as the value.
            var value = ConvertFocusPointToInt(touchPoint);
            EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.SetVideoProcAmpParameter(
                VideoProcAmpProperty.BacklightCompensation,
                value,
                InputValueType.SetOnce);
        }

        /// <summary>
        /// 转换对焦点坐标
        /// </summary>
        /// <param name="p">坐标</param>
        /// <returns>转换后的坐标</returns>
        private int ConvertFocusPointToInt(Point p)
        {
            try
            {
                // ToUInt16 reads the two bytes as x in the low byte and y in the high byte on a
                // little-endian machine. Example: x 0x80 and y 0x40 give 0x4080, which is 16512.
                var value = BitConverter.ToUInt16(ConvertToBytes(p), 0);
                Log.Info($"input final value is {value}");
                return value;
            }
            catch (Exception e)
            {
                Log.Warn(e);
                return -1;
            }
        }

        /// <summary>
        /// 转换坐标
        /// </summary>
        /// <param name="p">原坐标</param>
        /// <returns>转换后的坐标</returns>
        private byte[] ConvertToBytes(Point p)
        {
            //以720p摄像头为标准
            var resolutionScale = EC.CameraApi.DeviceViewModel.MainPreViewElement.Resolution.Height / 720.0;

            // Dividing by the container size and multiplying by 1024 / 4 maps each axis onto
            // 0–256, and Math.Min caps it at 255 so it fits one byte. Example: a tap at x 480 in a
            // 960-wide container gives 0.5 * 256 = 128, which is 0x80.
            var pX = (ushort) Math.Min(255.0d, p.X / _cameraVisualContainer.ActualWidth * 1024 / 4);
            var pY = (ushort) Math.Min(255.0d, p.Y / _cameraVisualContainer.ActualHeight * 1024 / 4);

            var pXBytes = BitConverter.GetBytes(pX);
            var pYBytes = BitConverter.GetBytes(pY);
            var bytes = new byte[2];
            // Only the first byte of each ushort is copied; on a little-endian machine that is the
            // low byte, which holds the whole capped 0–255 value.
            Array.Copy(pXBytes, 0, bytes, 0, 1);
            Array.Copy(pYBytes, 0, bytes, 1, 1);

            Log.Info($"Origin ponit is {p}, ConvertedPoint—x:{pX:X}, y:{pY:X}");
            return bytes;
        }
    }
}
