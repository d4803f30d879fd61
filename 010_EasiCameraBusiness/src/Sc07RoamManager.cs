/*
 * Emulates panning and zooming of the board view by driving an SC07 camera's optical zoom and
 * pan/tilt, while keeping ink strokes on the slide aligned with the moved camera image. Each ink's
 * bounds are recorded once in unzoomed, unpanned coordinates by inverting the current display
 * transform. After a zoom, pan or reset, each ink is placed again by scaling those origin bounds
 * about the slide center and shifting them by an offset derived from the pan and tilt values.
 * Screen drags become pan/tilt steps and back through a pair of rotation-aware mappings. The four
 * CanMove flags are recomputed after camera moves to report which screen directions have reached a
 * pan or tilt limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Sytazo.IO;
using Sytazo.Mathematics;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;
using System.Windows;
using EasiCamera.Control;

namespace EasiCamera.Business
{
    /// <summary>
    /// SC07展台移动管理关系
    /// </summary>
    public class Sc07RoamManager : IVisualRoamManager
    {
        /// <summary>
        /// 墨迹位移缩放使用
        /// </summary>
        private readonly Size CurrentOriginViewSize;

        /// <summary>
        /// Slide captured at construction; its rotation angle decides every screen/camera direction
        /// mapping below.
        /// </summary>
        private readonly TransformSlide _currentSldie;

        private readonly CameraInfo _sc07CameraInfo;

        private readonly ICameraController _sc07CameraController;

        private readonly Size WindowSize;

        /// <summary>
        ///Translate使用,无需归0
        /// </summary>
        private double _deltaTranslateX;

        /// <summary>
        ///Translate使用,无需归0
        /// </summary>
        private double _deltaTranslateY;

        /// <summary>
        /// 放大倍率,外部无法修改
        /// </summary>
        private double CameraZoomRatio => (50.0 + _sc07CameraController.CurrentZoomScale) / 50.0;

        /// <summary>
        /// CurrentOriginViewSize is one of these two sizes, and dividing it by CameraZoomRatio
        /// gives the part of the frame visible at the current zoom. Example: scale 50 gives a ratio
        /// of (50+50)/50=2, so 3456x1944 becomes a visible 1728x972.
        /// </summary>
        private readonly Size Sc071080pOriginViewSize = new Size(3456, 1944);

        private readonly Size Sc074kOriginViewSize = new Size(4056, 2286);

        private double CameraVisualViewHeight => CurrentOriginViewSize.Height / CameraZoomRatio;

        private double CameraVisualViewWidth => CurrentOriginViewSize.Width / CameraZoomRatio;

        public bool CanZoomIn => _sc07CameraController.CurrentZoomScale < _sc07CameraController.MaxZoomScale;

        public bool CanZoomOut => _sc07CameraController.CurrentZoomScale > _sc07CameraController.MinZoomScale;

        /// <summary>
        /// Maps each ink Id to its bounds at ratio 1 with no pan offset; an entry is written the
        /// first time ResearchNewInkElements sees the ink, and only Rotate clears the map.
        /// </summary>
        private readonly Dictionary<string, Rect> _inksOriginBoundDic = new Dictionary<string, Rect>();

        //Move
        public bool CanMoveUp { get; set; }
        public bool CanMoveDown { get; set; }
        public bool CanMoveRight { get; set; }
        public bool CanMoveLeft { get; set; }

        private bool _isTranslating;

        /// <summary>
        /// Fractional zoom scale kept apart from the camera's integer scale so that repeated small
        /// gesture factors can accumulate.
        /// </summary>
        private double _realCameraScaleValue;

        public Sc07RoamManager()
        {
            WindowSize = new Size(EC.BoardApi.Board.ActualWidth, EC.BoardApi.Board.ActualHeight);
            _currentSldie = EC.BoardApi.CurrentSlide as TransformSlide;
            _sc07CameraInfo = EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera;
            // Throws before any controller state is read, so the manager can only be built while
            // an SC07 is the main preview.
            if (!_sc07CameraInfo.IsSpecificVelsatecCamera(VelsatecCameraType.SC07))
                throw new InvalidOperationException("当前展台并非是SC07展台，无法使用该Sc07RoamManager实例");
            _sc07CameraController = EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance;
            // A zero start would keep every later multiplicative Zoom at 0, so the tracker starts
            // at 1 in that case.
            _realCameraScaleValue = _sc07CameraController.CurrentZoomScale == 0 ? 1 : _sc07CameraController.CurrentZoomScale;
            CurrentOriginViewSize = Sc071080pOriginViewSize;
            var resolution = EC.CameraApi.DeviceViewModel.MainPreViewElement.Resolution;
            // The 4K frame size is chosen only when the resolution's DimensionSum is exactly 6000;
            // any other resolution keeps the 1080p size.
            if (resolution.DimensionSum() == 6000)
                CurrentOriginViewSize = Sc074kOriginViewSize;

        }

        public void Zoom(double deltaScreenZoomRatio)
        {
            if (Nearly.Equals(deltaScreenZoomRatio, 1, 1e-5))
                return;
            // Below scale 20 the gesture factor is raised to the 16th power so a small pinch still
            // moves a low zoom noticeably: 1.05 becomes about 2.18, taking a scale of 1 to about
            // 2.18.
            if (_realCameraScaleValue < 20)
                deltaScreenZoomRatio = Math.Pow(deltaScreenZoomRatio, 16);
            _realCameraScaleValue = Math.Min(_sc07CameraController.MaxZoomScale, _realCameraScaleValue * deltaScreenZoomRatio);
            // The fractional value is truncated for the camera, so 4.59 requests 4; afterwards the
            // tracker is held at 1 or more so multiplying never sticks at 0.
            ZoomToTaretRatio((int)_realCameraScaleValue);
            _realCameraScaleValue = _realCameraScaleValue < 1 ? 1 : _realCameraScaleValue;

        }

        public void ZoomToTaretRatio(int finalTargetRatio)
        {
            // Clamps to [MinZoomScale, MaxZoomScale] and does nothing if the camera is already
            // there. Order matters: unrecorded inks get origin bounds under the old zoom before
            // the camera changes, then recorded inks are placed for the new zoom and the move
            // flags are recomputed with no pending move.
            finalTargetRatio = Math.Max(Math.Min(_sc07CameraController.MaxZoomScale, finalTargetRatio), _sc07CameraController.MinZoomScale);
            if (_sc07CameraController.CurrentZoomScale == finalTargetRatio)
                return;
            ResearchNewInkElements();
            _sc07CameraController.Zoom(finalTargetRatio);
            UpdateInkElementsBounds();
            CheckMoveRange(0, 0);
        }

        /// <summary>
        /// 根据模拟摄像头视觉参数，转换实际Ink 的位置与宽高
        /// </summary>
        private void UpdateInkElementsBounds()
        {
            try
            {
                // Inks with no recorded origin are skipped; any exception is logged and swallowed,
                // leaving the remaining inks as they were.
                var inks = EC.BoardApi.CurrentSlide.Elements.OfType<Ink>();
                InksDeltaTraslate(out var screenTranslateX, out var screenTranslateY);
                foreach (var ink in inks)
                {
                    if (!_inksOriginBoundDic.ContainsKey(ink.Id)) continue;
                    var originBounds = _inksOriginBoundDic[ink.Id];
                    var matrix = System.Windows.Media.Matrix.Identity;
                    // Scale about the slide center, then translate; CalculateOriginBounds inverts
                    // exactly this matrix, so the two must change together.
                    matrix.ScaleAt(CameraZoomRatio, CameraZoomRatio, _currentSldie.RenderSize.Width / 2, _currentSldie.RenderSize.Height / 2);
                    matrix.Translate(screenTranslateX, screenTranslateY);
                    originBounds.Transform(matrix);
                    ink.Bounds = originBounds;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Update ink elements bounds error.", ex);
            }
        }

        public void StartTranslating()
        {
            // Starts a drag with an empty accumulator; Translating clears it again only after a
            // move reaches the camera.
            _deltaTranslateX = 0;
            _deltaTranslateY = 0;
            _isTranslating = true;
        }

        public void Translating(double deltaX, double deltaY)
        {
            // At ratio 1 the visible area equals the frame, so there is nothing to pan over and u
            // and v below would be 0.
            if (Nearly.Equals(CameraZoomRatio, 1, 1e-5))
                return;
            if (Nearly.Equals(deltaX, 0, 1e-5) && Nearly.Equals(deltaY, 0, 1e-5))
                return;
            ResearchNewInkElements();
            //偏移角度
            var u = (CurrentOriginViewSize.Width - CameraVisualViewWidth) / 180.0;
            var v = (CurrentOriginViewSize.Height - CameraVisualViewHeight) / 180.0;
            //偏移百分比
            var h = WindowSize.Width / CameraVisualViewWidth;
            var g = WindowSize.Height / CameraVisualViewHeight;
            //绝对偏移度
            _deltaTranslateX += deltaX;
            _deltaTranslateY += deltaY;
            //移动
            CalculateCameraDirectionMovement(_deltaTranslateX / h, _deltaTranslateY / g, out var movePan, out var moveTilt);
            var panMove = (int)Math.Round(movePan / u, 0, MidpointRounding.AwayFromZero);
            var tiltMove = (int)Math.Round(moveTilt / v, 0, MidpointRounding.AwayFromZero);
            // Moves under one step are dropped without clearing the accumulator, so slow drags add
            // up until a whole step is reached.
            if (Math.Abs(panMove) < 1 && Math.Abs(tiltMove) < 1)
                return;
            // After the camera moves, the flags and ink positions follow it, and the accumulator
            // restarts from zero.
            _sc07CameraController.Translate(panMove, tiltMove, null);
            CheckMoveRange(panMove, tiltMove);
            UpdateInkElementsBounds();
            _deltaTranslateX = 0;
            _deltaTranslateY = 0;
        }

        public void StopTranslating()
        {
            _isTranslating = false;
        }

        private void CheckMoveRange(int panMove, int tiltMove)
        {
            // All directions are allowed first; a direction is blocked only when pan or tilt sits
            // exactly on its range limit. With no move given, the max limit counts as a positive
            // move and the min limit as a negative one, and MoveDirectionJudge maps that to the
            // screen direction to disable.
            CanMoveRight = true;
            CanMoveLeft = true;
            CanMoveDown = true;
            CanMoveUp = true;
            if (_sc07CameraController.CurrentPanValue == _sc07CameraController.PanRangeProperty.MaxValue)
            {
                MoveDirectionJudge(panMove == 0 ? 1 : panMove, 0);
            }
            else if (_sc07CameraController.CurrentPanValue == _sc07CameraController.PanRangeProperty.MinValue)
            {
                MoveDirectionJudge(panMove == 0 ? -1 : panMove, 0);
            }
            if (_sc07CameraController.CurrentTiltValue == _sc07CameraController.TiltRangeProperty.MaxValue)
            {
                MoveDirectionJudge(0, tiltMove == 0 ? 1 : tiltMove);
            }
            else if (_sc07CameraController.CurrentTiltValue == _sc07CameraController.TiltRangeProperty.MinValue)
            {
                MoveDirectionJudge(0, tiltMove == 0 ? -1 : tiltMove);
            }
        }

        private void MoveDirectionJudge(int panMove, int tiltMove)
        {
            // One flag is cleared per call: a nonzero screen X clears right or left by its sign,
            // otherwise screen Y clears down when positive and up when not.
            CalculateScreenDirectionMovement(panMove, tiltMove, out var movePan, out var moveTilt);
            if (!Nearly.Equals(movePan, 0, 1e-5))
            {
                if (movePan > 0)
                    CanMoveRight = false;
                else
                    CanMoveLeft = false;
            }
            else
            {
                if (moveTilt > 0)
                    CanMoveDown = false;
                else
                    CanMoveUp = false;
            }
        }

        public void Rotate()
        {
            // Clearing the map makes ResetToUniform record every ink again from its current
            // bounds, under the current zoom and pan, before restoring them.
            _inksOriginBoundDic.Clear();
            ResetToUniform();
            UpdateInkElementsBounds();
        }

        public void ResetToUniform()
        {
            // Recording comes first so that inks added since the last zoom are also restored to
            // their origin bounds.
            ResearchNewInkElements();
            var inks = EC.BoardApi.CurrentSlide.Elements.OfType<Ink>();
            foreach (var ink in inks)
            {
                if (_inksOriginBoundDic.ContainsKey(ink.Id))
                    ink.Bounds = _inksOriginBoundDic[ink.Id];
            }
            // The slide is refit to the board using its first non-ink element, then the camera
            // zoom goes to 0 and the tracker back to 1.
            _currentSldie?.MakeSlideAdaptToBoard(_currentSldie.Elements.FirstOrDefault(x => !(x is Ink)));
            _sc07CameraController.Zoom(0);
            _realCameraScaleValue = 1;
        }

        /// <summary>
        /// 查找在当前ZOOM操作之后加入的Ink元素
        /// </summary>
        private void ResearchNewInkElements()
        {
            foreach (var ink in EC.BoardApi.CurrentSlide.Elements.OfType<Ink>())
            {
                if (!_inksOriginBoundDic.ContainsKey(ink.Id))
                {
                    // Existing entries are not overwritten, so an ink's origin comes from the
                    // bounds it had when first seen.
                    _inksOriginBoundDic[ink.Id] = CalculateOriginBounds(ink.Bounds);
                }
            }
        }

        private Rect CalculateOriginBounds(Rect currentBounds)
        {

            var matrix = System.Windows.Media.Matrix.Identity;
            InksDeltaTraslate(out var screenTranslateX, out var screenTranslateY);
            var ratio = CameraZoomRatio;
            // Builds the same display matrix as UpdateInkElementsBounds and inverts it, to go from
            // on-screen bounds back to origin bounds.
            matrix.ScaleAt(ratio, ratio, _currentSldie.RenderSize.Width / 2, _currentSldie.RenderSize.Height / 2);
            matrix.Translate(screenTranslateX, screenTranslateY);
            var result = matrix;
            if (result.HasInverse)
                result.Invert();
            else
                Log.Warn("Can not inverse matrix in CalculateOriginBounds");
            currentBounds.Transform(result);
            return currentBounds;
        }

        /// <summary>
        /// 计算墨迹集合位移量
        /// </summary>
        /// <param name="screenDeltaX"></param>
        /// <param name="screenDeltaY"></param>
        private void InksDeltaTraslate(out double screenDeltaX, out double screenDeltaY)
        {
            //当前角度
            var panMove = (int)(_sc07CameraController.CurrentPanValue * (CurrentOriginViewSize.Width - CameraVisualViewWidth) / 360.0);
            // Pan and tilt values are scaled by the hidden part of the frame over 360 and
            // truncated to whole frame pixels: pan 10 with 1728 hidden pixels gives 48. The offset
            // is then turned into screen axes and scaled from frame pixels to slide pixels.
            var tiltMove = (int)(_sc07CameraController.CurrentTiltValue * (CurrentOriginViewSize.Height - CameraVisualViewHeight) / 360.0);

            CalculateScreenDirectionMovement(panMove, tiltMove, out var calWidth, out var calHeight);
            screenDeltaX = calWidth * (_currentSldie.RenderSize.Width / CameraVisualViewWidth);
            screenDeltaY = calHeight * (_currentSldie.RenderSize.Height / CameraVisualViewHeight);
        }

        /// <summary>
        /// Maps a screen delta in frame pixels to pan/tilt for the slide's rotation. Only angles
        /// within 1e-5 of 90, 180 or 270 get their own branch; any other angle is handled as 0,
        /// which negates both axes.
        /// </summary>
        private void CalculateCameraDirectionMovement(double screenDeltaX, double screenDeltaY, out double movePan, out double moveTilt)
        {
            if (Nearly.Equals(Math.Abs(_currentSldie.RotateAngle - 90), 0, 1e-5))
            {
                movePan = -screenDeltaY;
                moveTilt = screenDeltaX;
                return;
            }
            if (Nearly.Equals(Math.Abs(_currentSldie.RotateAngle - 180), 0, 1e-5))
            {
                movePan = screenDeltaX;
                moveTilt = screenDeltaY;
                return;
            }
            if (Nearly.Equals(Math.Abs(_currentSldie.RotateAngle - 270), 0, 1e-5))
            {
                movePan = screenDeltaY;
                moveTilt = -screenDeltaX;
                return;
            }
            movePan = -screenDeltaX;
            moveTilt = -screenDeltaY;
        }

        /// <summary>
        /// Each branch is the inverse of the matching branch in CalculateCameraDirectionMovement:
        /// at 90, pan=-y and tilt=x map back to x=tilt and y=-pan. The two methods must stay in
        /// step.
        /// </summary>
        private void CalculateScreenDirectionMovement(double movePan, double moveTilt, out double screenDeltaX, out double screenDeltaY)
        {
            if (Nearly.Equals(Math.Abs(_currentSldie.RotateAngle - 90), 0, 1e-5))
            {
                screenDeltaX = moveTilt;
                screenDeltaY = -movePan;
                return;
            }
            if (Nearly.Equals(Math.Abs(_currentSldie.RotateAngle - 180), 0, 1e-5))
            {
                screenDeltaX = movePan;
                screenDeltaY = moveTilt;
                return;
            }
            if (Nearly.Equals(Math.Abs(_currentSldie.RotateAngle - 270), 0, 1e-5))
            {
                screenDeltaX = -moveTilt;
                screenDeltaY = movePan;
                return;
            }
            screenDeltaX = -movePan;
            screenDeltaY = -moveTilt;
        }

    }
}
