/*
 * Computes zoom limits and the allowed pan area for the board that shows the camera picture. The
 * minimum scale is the camera slide's uniform fit scale; the maximum comes from the camera
 * resolution relative to the slide region and grows when the window exceeds the camera picture in
 * just one direction. Each scale change through ValidateBoardScaleRatio also recomputes the pan
 * rectangle, which ValidateBoardOffset clamps offsets into. Rotation by 90 or 270 degrees swaps
 * width and height in both calculations.
 */
namespace EasiCamera.Business
{
    using Sytazo.Mathematics;
    using Sytazo.Paint.Framework;
    using System;
    using System.Windows;
    using SytazoMath = System.Math;

    public class Sc07BoardVisualRegionCalculator : IVisualRoamManager
    {
        private readonly Rect _windowRegion;
        private readonly Rect _slideRegion;

        /// <summary>
        /// Camera resolution with width and height swapped while the picture is turned sideways.
        /// </summary>
        private Rect _cameraVisualRegion;

        private double _minScaleRatio;
        private double _maxScaleRatio;
        private Vector _initialVector;

        /// <summary>
        /// Allowed range of board content offsets at the current scale; it shrinks to a single
        /// point along any axis where the scaled slide fits the window.
        /// </summary>
        private Rect _translateRegion;

        public bool CanZoomIn
        {
            get { return EC.BoardApi.Board.ContentScale < MaxScaleRatio; }
        }

        public bool CanZoomOut
        {
            get { return EC.BoardApi.Board.ContentScale > MinScaleRatio; }
        }

        public double MaxScaleRatio => _maxScaleRatio;

        public double MinScaleRatio => _minScaleRatio;

        public Sc07BoardVisualRegionCalculator(Rect windowRegion, Rect slideRegion, Rect cameraResolution, double rotateAngle)
        {
            _windowRegion = windowRegion;
            _slideRegion = slideRegion;

            RefreshRegionCalculator(cameraResolution, rotateAngle);
        }

        public void RefreshRegionCalculator()
        {
            RefreshRegionCalculator(CreateResolutionRect(), ((EasiCamera.TransformSlide)EC.BoardApi.CurrentSlide).RotateAngle);
        }

        public void RefreshRegionCalculator(Rect cameraResolution, double rotateAngle)
        {
            _cameraVisualRegion = cameraResolution;
            // abs(angle % 180) near 90 catches 90, 270 and -90 alike, since the C# remainder keeps
            // the sign of the dividend.
            if (Nearly.Equals(SytazoMath.Abs(rotateAngle % 180), 90, 1e-5))
            {
                _cameraVisualRegion = new Rect(0, 0, cameraResolution.Height, cameraResolution.Width);
            }

            _initialVector = EC.BoardApi.Board.GetCameraSlide().UniformContentOffset;
            _minScaleRatio = EC.BoardApi.Board.GetCameraSlide().UniformContentScale;
            // Example: a 1920x1080 camera on a 960x540 slide region gives 2. With a 2400x1000
            // window the width exceeds 1920 while the height stays within 1080, so the maximum
            // becomes 2 * 2400 / 1920 = 2.5; if the window exceeds in both directions or neither,
            // it stays 2.
            _maxScaleRatio = SytazoMath.Max(cameraResolution.Width / _slideRegion.Width,
                    cameraResolution.Height / _slideRegion.Height);
            if (_windowRegion.Width > _cameraVisualRegion.Width && _windowRegion.Height <= _cameraVisualRegion.Height)
            {
                _maxScaleRatio = MaxScaleRatio * (_windowRegion.Width / _cameraVisualRegion.Width);
            }

            if (_windowRegion.Width <= _cameraVisualRegion.Width && _windowRegion.Height > _cameraVisualRegion.Height)
            {
                _maxScaleRatio = MaxScaleRatio * (_windowRegion.Height / _cameraVisualRegion.Height);
            }

            UpdateTranslateRegion(EC.BoardApi.Board.ContentScale, rotateAngle);
        }

        private void UpdateTranslateRegion(double sumScaleRatio, double rotateAngle)
        {
            var visibleRoamRect = _slideRegion;
            if (Nearly.Equals(SytazoMath.Abs(rotateAngle % 180), 90, 1e-5))
            {
                visibleRoamRect = new Rect(0, 0,
                        visibleRoamRect.Height, visibleRoamRect.Width);
            }

            visibleRoamRect.Scale(sumScaleRatio, sumScaleRatio);

            // 经过缩放后左右可滚动区域
            double addition_width = 0;
            double addition_height = 0;

            // Half the overflow on each axis is how far content may move from the centred
            // position; an 800-wide slide at scale 2 is 1600 wide, giving 300 in a 1000-wide
            // window.
            if (visibleRoamRect.Width - _windowRegion.Width > 0)
            {
                addition_width = SytazoMath.Abs(_windowRegion.Width - visibleRoamRect.Width) / 2;
            }

            if (visibleRoamRect.Height - _windowRegion.Height > 0)
            {
                addition_height = SytazoMath.Abs(_windowRegion.Height - visibleRoamRect.Height) / 2;
            }

            // 左右可拖动的长度加上左侧增加滚动距离
            var left = (_windowRegion.Width - EC.BoardApi.Board.SlideSize.Width * sumScaleRatio) / 2;
            // 上下可拖动的长度加上上侧增加滚动距离
            var top = (_windowRegion.Height - EC.BoardApi.Board.SlideSize.Height * sumScaleRatio) / 2;

            // Continuing the example with a board slide size also 800 wide, left = (1000 - 1600) /
            // 2 = -300, so X offsets range from -600 to 0.
            _translateRegion = new Rect(new Point(left - addition_width, top - addition_height),
                    new Point(left + addition_width, top + addition_height));
        }

        public double ValidateBoardScaleRatio(double deltaScaleRatio)
        {
            // Min is applied inside Max, so MinScaleRatio wins if it exceeds MaxScaleRatio.
            // Example: content scale 1.5 and delta 2 give 3, clamped to a maximum of 2.5. The pan
            // area is recomputed for the clamped scale before the board reaches it.
            var sumScaleRatio = SytazoMath.Max(SytazoMath.Min(MaxScaleRatio, EC.BoardApi.Board.ContentScale * deltaScaleRatio), MinScaleRatio);
            UpdateTranslateRegion(sumScaleRatio, ((EasiCamera.TransformSlide)EC.BoardApi.CurrentSlide).RotateAngle);
            return sumScaleRatio;
        }

        /// <summary>
        /// 根据偏移增量计算画布偏移，并限制在可拖动区域内
        /// </summary>
        public Vector ValidateBoardOffset(double deltaOffsetX, double deltaOffsetY)
        {
            // Returns an absolute offset, not a delta: the current offset plus the change, clamped
            // into the pan area from the last scale update.
            Point point = new Point(EC.BoardApi.Board.ContentOffset.X + deltaOffsetX,
                    EC.BoardApi.Board.ContentOffset.Y + deltaOffsetY);

            return new Vector
            {
                X = SytazoMath.Max(SytazoMath.Min(point.X, _translateRegion.BottomRight.X), _translateRegion.TopLeft.X),
                Y = SytazoMath.Max(SytazoMath.Min(point.Y, _translateRegion.BottomRight.Y), _translateRegion.TopLeft.Y),
            };
        }

        public void Zoom(double scaleRatio)
        {
            // The pan area already matches the target scale while the zoom animation runs.
            BoardZoomAnimator.GetZoomAnimator(EC.BoardApi.Board).ScaleTo(ValidateBoardScaleRatio(scaleRatio));
        }

        public void Rotate()
        {
            // Re-reads the preview resolution and slide angle; the cast throws if the current
            // slide is not a TransformSlide.
            RefreshRegionCalculator(CreateResolutionRect(), ((EasiCamera.TransformSlide)EC.BoardApi.CurrentSlide).RotateAngle);
        }

        public void ResetToUniform()
        {
            RefreshRegionCalculator(CreateResolutionRect(), ((EasiCamera.TransformSlide)EC.BoardApi.CurrentSlide).RotateAngle);
        }

        private Rect CreateResolutionRect()
        {
            // 这里需要注意:不要捕获异常
            return new Rect(0,
                    0,
                    EC.CameraApi.DeviceViewModel.MainPreViewElement.Resolution.Width,
                    EC.CameraApi.DeviceViewModel.MainPreViewElement.Resolution.Height);
        }
    }
}
