/*
 * Slide that fits its content to the main window and drives board zoom and rotation.
 * MakeElementAdaptToSlide resizes and centres an element inside the slide. It then calls
 * MakeSlideAdaptToBoard, which computes the board scale and offset that fit that element into the
 * window. When this slide is not current, those values are stored and applied on its Loaded event.
 * Rotate turns every element about the slide centre and tracks a cumulative RotateAngle modulo
 * 360.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using Sytazo.IO;
using Sytazo.Mathematics;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;
using Sytazo.Windows.Media.Imaging;
using EasiCamera.Helpers;
using Sytazo.Mathematics;

namespace EasiCamera

{
    public class TransformSlide : Slide
    {
        /// <summary>
        /// Animator bound to the board, obtained once in the constructor; CurrentElementScaleRatio
        /// reads its current scale.
        /// </summary>
        private readonly BoardZoomAnimator _zoomAnimator;
        /// <summary>
        /// Set when fit values are computed while this slide is not current; cleared once Loaded
        /// applies them.
        /// </summary>
        private bool _needReinitialize;
        private Vector _initialOffset;

        public event EventHandler<double> Rotated;
        public double CurrentElementScaleRatio => _zoomAnimator.CurrentScale;
        /// <summary>
        /// Ratio of the main element's original size to the slide, set by MakeElementAdaptToSlide;
        /// it stays 1 until then.
        /// </summary>
        public double MainElementOriginScaleRatio { get; private set; } = 1;
        public double RotateAngle { get; private set; }
        public double UniformContentScale => _initialScale;
        public Vector UniformContentOffset => _initialOffset;
        private double _initialScale = 1;

        public TransformSlide()
        {
            this._zoomAnimator = BoardZoomAnimator.GetZoomAnimator(EC.BoardApi.Board);
            Loaded += TransformSlide_Loaded;
        }


        private void TransformSlide_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies deferred values only once. Later Loaded events do nothing unless another fit
            // was deferred.
            if (this._needReinitialize)
            {
                EC.BoardApi.Board.ContentOffset = this._initialOffset;
                EC.BoardApi.Board.ContentScale = this._initialScale;
                this._needReinitialize = false;
            }
        }

        public void MakeSlideAdaptToBoard(FrameworkElement referenceChidElement)
        {
            // int.MinValue is a sentinel meaning "use the current RotateAngle".
            this.MakeSlideAdaptToBoard(referenceChidElement, int.MinValue, ImageStrech.Uniform);
        }


        public void MakeSlideAdaptToBoard(FrameworkElement referenceChidElement, ImageStrech strech)
        {
            this.MakeSlideAdaptToBoard(referenceChidElement, int.MinValue, strech);
        }

        public void MakeSlideAdaptToBoard(FrameworkElement referenceChidElement, int rotationAngle, ImageStrech strech)
        {
            if (referenceChidElement == null)
            {
                Log.Warn("[MakeSlideAdaptToBoard]Parameter referenceChidElement is null");
                return;
            }
            // RotateAngle is truncated to int here, so 90.4 counts as 90.
            int oldAngle = (int)this.RotateAngle;
            if (rotationAngle != int.MinValue)
            {
                oldAngle = rotationAngle;
            }
            var window = Application.Current.MainWindow;
            // Returns unchanged if there is no main window or its height is near zero.
            if (window == null || Nearly.Equals(window.ActualHeight, 0d, 1e-05)) return;

            var boardWidth = window.ActualWidth;
            var boardHeight = window.ActualHeight;

            var elementWidth = referenceChidElement.Width;
            var elementHeight = referenceChidElement.Height;

            // Written as a negated >= so that a NaN width or height, the WPF default for unset
            // sizes, also returns early.
            if (!(elementWidth >= 0 && elementHeight >= 0))
            {
                return;
            }

            // At 90 or 270 degrees, or -90 and -270, the element lies on its side, so width and
            // height swap.
            if (Math.Abs(oldAngle % 180) == 90)
            {
                elementWidth = referenceChidElement.Height;
                elementHeight = referenceChidElement.Width;
            }

            var ratioX = boardWidth / elementWidth;
            var ratioY = (boardHeight / elementHeight);

            // Uniform takes the smaller ratio so the whole element fits, while Fill takes the
            // larger so the window is covered. Example: a 1920x1080 window and a 1600x1200 element
            // give ratioX 1.2 and ratioY 0.9, so Uniform uses 0.9 and Fill uses 1.2.
            var ratio = strech == ImageStrech.Fill ? Math.Max(ratioX, ratioY) : Math.Min(ratioX, ratioY);

            // Centres the scaled slide in the window. With a 1600x1200 slide at 0.9, startX =
            // (1920 - 1440) / 2 = 240 and startY = (1080 - 1080) / 2 = 0.
            var startX = (boardWidth - EC.BoardApi.Board.SlideSize.Width * ratio) / 2.0;
            var startY = (boardHeight - EC.BoardApi.Board.SlideSize.Height * ratio) / 2.0;

            this._initialOffset = new Vector(startX, startY);
            this._initialScale = ratio;

            // A slide that is not current only stores the values; its Loaded handler applies them
            // later.
            if (!Equals(this, EC.BoardApi.CurrentSlide))
            {
                this._needReinitialize = true;
                return;
            }

            EC.BoardApi.Board.ContentScale = ratio;
            EC.BoardApi.Board.ContentOffset = this._initialOffset;
        }

        public void MakeElementAdaptToSlide(Element referenceElement)
        {
            this.MakeElementAdaptToSlide(referenceElement, ImageStrech.Uniform);
        }

        public void MakeElementAdaptToSlide(Element referenceElement, ImageStrech strech)
        {
            if (referenceElement == null)
            {
                Log.Warn("[MakeElementAdaptToSlide]Parameter referenceElement is null");
                return;
            }

            var slideWidth = EC.BoardApi.Board.SlideSize.Width;
            var slideHeight = EC.BoardApi.Board.SlideSize.Height;

            // A NaN Width or Height falls back to the element's Bounds size.
            var elementWidth = double.IsNaN(referenceElement.Width)
                ? referenceElement.Bounds.Width
                : referenceElement.Width;

            var elementHeight = double.IsNaN(referenceElement.Height)
                ? referenceElement.Bounds.Height
                : referenceElement.Height;

            // The larger ratio decides which side is fitted. Example: a 1600x1200 slide and a
            // 3200x1800 element give ratioWidth 2 and ratioHeight 1.5. The element becomes
            // 1600x900, and MainElementOriginScaleRatio becomes 2.
            var ratioWidth = elementWidth / slideWidth;
            var ratioHeight = elementHeight / slideHeight;

            var rect = new Rect();
            if (ratioWidth > ratioHeight)
            {
                referenceElement.Width = slideWidth;
                referenceElement.Height = elementHeight / ratioWidth;
                MainElementOriginScaleRatio = ratioWidth;
            }
            else
            {
                referenceElement.Width = elementWidth / ratioHeight;
                referenceElement.Height = slideHeight;
                MainElementOriginScaleRatio = ratioHeight;
            }

            rect.Width = referenceElement.Width;
            rect.Height = referenceElement.Height;
            // Centres the resized element; in that example X = 0 and Y = (1200 - 900) / 2 = 150.
            rect.X = (slideWidth - rect.Width) / 2.0;
            rect.Y = (slideHeight - rect.Height) / 2.0;

            referenceElement.Bounds = rect;

            // Then fits the slide to the window using the element's new size and the current
            // RotateAngle.
            MakeSlideAdaptToBoard(referenceElement, strech);
        }

        public void ZoomIn()
        {
            this._zoomAnimator.ScaleTo(ReservedValues.ZoomStep);
        }




        public void ZoomOut()
        {
            this._zoomAnimator.ScaleTo(1.0 / ReservedValues.ZoomStep);
        }

        public void Zoom(double zoomRatio)
        {
            // Multiplies the board's current scale and clamps the result to 0.1–16. For example,
            // scale 10 with ratio 2 gives 20, which is clamped to 16.
            var zoomScale = EC.BoardApi.Board.ContentScale * zoomRatio;
            zoomScale = Math.Min(Math.Max(0.1, zoomScale), 16.00);

            this._zoomAnimator.ScaleTo(zoomScale);
        }

        public void Rotate(double angle, bool needNotify = true)
        {
            Log.Info($"Prepare Slide Rotate {angle}");
            // Every element turns about the slide's centre, taken from ActualWidth and
            // ActualHeight.
            var rotatePoint = new Point(ActualWidth / 2.0, ActualHeight / 2.0);
            var isScaleUpDown = false;
            foreach (var element in this.Elements)
            {
                var rotateAngle = angle;
                var bounds = element.Bounds;
                var rotation = element.Rotation;
                // An element with X scale -1 is mirrored, so it gets the opposite angle. Any such
                // element also flips the sign of the angle recorded and reported below.
                if (element is IScaleElement scaleElement && Nearly.Equals(scaleElement.GetScaleX(), -1d, 1e-05))
                {
                    isScaleUpDown = true;
                    rotateAngle = -rotateAngle;
                    Log.Info($"Scale is -1, Actually Slide Rotate {rotateAngle}");
                }
                // The delta carries only rotation, with zero translation and a scale of 1.
                var delta = new ManipulationDelta(new Vector(), rotateAngle, new Vector(1, 1), new Vector(1, 1));
                Transformer.Transform(ref bounds, ref rotation, delta, rotatePoint);

                element.Bounds = bounds;
                element.Rotation = rotation;
            }

            if (isScaleUpDown)
            {
                angle = -angle;
            }

            // Adding 360 before the modulo keeps results non-negative for steps down to -360; for
            // example, 0 + (-90) + 360 = 270.
            this.RotateAngle = this.RotateAngle + angle + 360;
            this.RotateAngle %= 360;

            if (needNotify)
            {
                // Subscribers receive the angle after any mirror sign flip.
                this.Rotated?.Invoke(this, angle);
            }
        }

        public void SetRotateAngle(double angle)
        {
            // Sets the angle without rotating elements or raising Rotated.
            this.RotateAngle = angle;
        }

        public void ResetTransform()
        {
            // Resets board scale and offset only; RotateAngle and the stored fit values are left
            // as they were.
            EC.BoardApi.Board.ContentScale = 1;
            EC.BoardApi.Board.ContentOffset = new Vector();
        }
    }
}
