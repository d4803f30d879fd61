/*
 * Decides, in the board's click mode, when a tap should press an interactive button on the slide.
 * Clicks count in eraser or roaming mode, or in the default pen mode once 0.5 s have passed since
 * the last gesture that handled no click. A handled click disables the current mode until the
 * whole input progress completes; OnWholeProgressCompleted then re-enables it and resets the
 * per-gesture flag.
 */
namespace EasiCamera.Business
{
    using Sytazo.Paint.Framework;
    using Sytazo.Paint.Inks;
    using Sytazo.Windows.Input;
    using System;
    using System.Windows.Input;

    public class DisplayingActionFilter : ClickModeFilter
    {
        private static readonly TimeSpan TimeSpanThreshold = TimeSpan.FromSeconds(0.5);

        private DateTime _lastInkTime;

        private bool _hasHandledDuringThisClick;

        private bool ShouldHandleClick
        {
            get
            {
                // Example in pen mode: a stroke ends at t = 0 and stamps _lastInkTime; a click at
                // 0.3 s is treated as inking and ignored, one at 0.6 s is handled.
                return CurrentMode is EraserMode
                    || CurrentMode is RoamingMode
                    || (PenModeProvider.IsDefaultPenMode(CurrentMode) && DateTime.Now - _lastInkTime > TimeSpanThreshold);
            }
        }

        protected override void OnWholeProgressCompleted()
        {
            if (!_hasHandledDuringThisClick)
            {
                // Only gestures that pressed no button stamp the time, so a button press does not
                // restart the pen wait.
                _lastInkTime = DateTime.Now;
            }

            _hasHandledDuringThisClick = false;
            IsCurrentModeEnabled = true;
        }

        protected override void OnElementClicked(ModeInputEventArgs e)
        {
            if (!ShouldHandleClick)
            {
                return;
            }

            ////
            //// For the hit transparent element, the e.Element is actually the board background, and we discard these case.
            ////
            var isClickedOnTransparentElement = true;
            // A null element means nothing was hit, so the board element under the point is
            // hit-tested and treated as a real click; a non-null element is discarded unless
            // roaming mode is active without a current stylus device.
            var selectedElement = e.Element;
            if (selectedElement == null)
            {
                selectedElement = ElementHitTester.HitElement(CurrentSlide, e.Position, 0.0, ElementHitTestLevel.Board);
                isClickedOnTransparentElement = false;
            }
            //
            // 屏蔽掉点击为透明元素的case
            // 1、触屏在触屏盒子上抬起，防止Board滚动，
            // 2、此处逻辑仅对Sc07可用
            //
            else if (CurrentMode is RoamingMode && Stylus.CurrentStylusDevice == null)
            {
                isClickedOnTransparentElement = false;
            }

            var handled = false;
            if (selectedElement != null && !handled && !isClickedOnTransparentElement)
            {
                var interactiveButton = ClickModeFilter.HitInteractiveButton(CurrentSlide, e.Position, ElementHitTestLevel.Visual);
                if (interactiveButton != null)
                {
                    PerformClick(interactiveButton);
                    handled = true;
                }
            }

            if (handled)
            {
                _hasHandledDuringThisClick = true;
                IsCurrentModeEnabled = false;
            }
        }
    }
}
