/*
 * Attached properties that let XAML hang extra data and touch behaviour on buttons and other
 * elements. Setting HoldEvent or DoubleTouchEvent on a UIElement subscribes static stylus
 * handlers, which read the same attached object back from the sender on each event, so per-element
 * state such as the timer, hold flag, stopwatch and last tap point lives in that HoldEvent or
 * DoubleTouchEvent instance. A press starts a countdown that fires HoldDown unless the stylus is
 * lifted first. A press arriving within a second and 100 units of the previous one fires
 * TouchEvent. RelativePopup is the slot PopupHelper uses to remember which popup belongs to an
 * element.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace EasiCamera.UI
{
    public static class ButtonHelper
    {
        #region IsVerticalLayoutOrientionProperty

        /// <summary>
        /// Elements that never set this flag read it as true.
        /// </summary>
        public static readonly DependencyProperty IsVerticalLayoutOrientionProperty =
            DependencyProperty.RegisterAttached("IsVerticalLayoutOriention",
                typeof(bool), typeof(ButtonHelper), new PropertyMetadata(true));

        public static bool GetIsVerticalLayoutOriention(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsVerticalLayoutOrientionProperty);
        }

        public static void SetIsVerticalLayoutOriention(DependencyObject obj, bool value)
        {
            obj.SetValue(IsVerticalLayoutOrientionProperty, value);
        }

        #endregion IsVerticalLayoutOrientionProperty


        #region RelativePopupProperty

        /// <summary>
        /// PopupHelper fills this when it creates a popup for an element, so later toggles reuse
        /// that popup instead of building a new one; null means none has been created yet.
        /// </summary>
        public static readonly DependencyProperty RelativePopupProperty =
            DependencyProperty.RegisterAttached("RelativePopup",
                typeof(Popup), typeof(ButtonHelper), new PropertyMetadata(null));

        public static Popup GetRelativePopup(DependencyObject obj)
        {
            return (Popup)obj.GetValue(RelativePopupProperty);
        }

        public static void SetRelativePopup(DependencyObject obj, Popup value)
        {
            obj.SetValue(RelativePopupProperty, value);
        }

        #endregion RelativePopupProperty


        #region HoldEvent

        public static readonly DependencyProperty HoldEventProperty =
            DependencyProperty.RegisterAttached("HoldEvent", typeof(HoldEvent), 
                typeof(ButtonHelper), new PropertyMetadata(null, HoldEventPropertyChangedCallback));

        public static HoldEvent GetHoldEvent(DependencyObject obj)
        {
            return (HoldEvent)obj.GetValue(HoldEventProperty);
        }

        public static void SetHoldEvent(DependencyObject obj, HoldEvent value)
        {
            obj.SetValue(HoldEventProperty, value);
        }

        /// <summary>
        /// Non-UIElements are ignored. The handlers look the HoldEvent up from the sender on every
        /// event rather than capturing it, so they need a non-null value to still be set when the
        /// stylus is used.
        /// </summary>
        private static void HoldEventPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uiElement = d as UIElement;
            if (uiElement == null)
            {
                return;
            }

            // The press is caught on the tunnelling preview event, so it is seen before child
            // elements handle it; the release uses the bubbling event.
            uiElement.PreviewStylusDown += UiElement_StylusDown;
            uiElement.StylusUp += UiElement_StylusUp;
        }


        /// <summary>
        /// Lifting the stylus only clears the flag. The pending timer still fires and disposes
        /// itself, but IsHold then skips HoldDown.
        /// </summary>
        private static void UiElement_StylusUp(object sender, StylusEventArgs e)
        {
            var touchEvent = GetHoldEvent(sender as UIElement);
            touchEvent.IsHoldEvent = false;
        }

        private static void UiElement_StylusDown(object sender, StylusDownEventArgs e)
        {
            var element = sender as UIElement;

            HoldEvent stylusEventList = GetHoldEvent(element);
            stylusEventList.IsHoldEvent = true;

            // Dropping the previous timer before creating a new one means a second press restarts
            // the countdown instead of leaving the earlier one to fire.
            stylusEventList.Timer?.Dispose();

            // The first tick comes after HoldTime seconds, and IsHold disposes the timer on that
            // tick, so the 10-second period never repeats. For a HoldTime of 1.5, HoldDown fires
            // 1.5 s after the press if no StylusUp came in between.
            stylusEventList.Timer = new Timer(x => IsHold(stylusEventList, sender, e), null,
                TimeSpan.FromSeconds(stylusEventList.HoldTime), TimeSpan.FromSeconds(10));
        }

        /// <summary>
        /// The HoldEvent arrives through the lambda's capture, not through the timer's state
        /// argument, which is null. System.Threading.Timer runs this on a thread-pool thread, so
        /// HoldDown is invoked off the UI thread with the original press arguments.
        /// </summary>
        private static void IsHold(object state, object sender, StylusDownEventArgs e)
        {
            if (state is HoldEvent holdEvent)
            {
                holdEvent.Timer.Dispose();
                if (holdEvent.IsHoldEvent)
                {
                    holdEvent.HoldDown?.Invoke(sender, e);
                }
            }
        }

        #endregion HoldEvent

        #region DoubleTouchEvent

        public static readonly DependencyProperty DoubleTouchEventProperty = DependencyProperty.RegisterAttached(
            "DoubleTouchEvent", typeof (DoubleTouchEvent), typeof (ButtonHelper),
            new PropertyMetadata(null, DoubleTouchEventPropertyChangedCallback));

        public static void SetDoubleTouchEvent(DependencyObject element, DoubleTouchEvent value)
        {
            element.SetValue(DoubleTouchEventProperty, value);
        }

        public static DoubleTouchEvent GetDoubleTouchEvent(DependencyObject element)
        {
            return (DoubleTouchEvent) element.GetValue(DoubleTouchEventProperty);
        }

        private static void DoubleTouchEventPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uiElement = d as UIElement;
            if (uiElement == null)
            {
                return;
            }
            // Turning off press-and-hold stops a lingering press from being treated as the
            // right-click gesture, so each press arrives as a plain down event.
            System.Windows.Input.Stylus.SetIsPressAndHoldEnabled(uiElement, false);
            uiElement.PreviewStylusDown += UiElement_PreviewStylusDown;
        }

        private static void UiElement_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            DoubleTouchEvent doubleTouch = GetDoubleTouchEvent(sender as UIElement);
            
            // IsDoubleTap also makes this press the new reference, so it runs on every press.
            // TouchEvent is given null event args.
            if (doubleTouch.IsDoubleTap(e))
            {
                doubleTouch.TouchEvent?.Invoke(sender,null);
            }
        }

        #endregion


        #region IsExtensionMenuButtonProperty

        public static readonly DependencyProperty IsExtensionMenuButtonProperty =
        DependencyProperty.RegisterAttached("IsExtensionMenuButton"
            , typeof(bool)
            , typeof(ButtonHelper)
            , new PropertyMetadata(false));

        public static bool GetIsExtensionMenuButton(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsExtensionMenuButtonProperty);
        }

        public static void SetIsExtensionMenuButton(DependencyObject obj, bool value)
        {
            obj.SetValue(IsExtensionMenuButtonProperty, value);
        }

        #endregion


        #region RadiusOfCircleButtonProperty

        public static readonly DependencyProperty RadiusOfCircleButtonProperty =
        DependencyProperty.RegisterAttached("RadiusOfCircleButton"
            , typeof(int)
            , typeof(ButtonHelper)
            , new PropertyMetadata(24));

        public static int GetRadiusOfCircleButton(DependencyObject obj)
        {
            return (int)obj.GetValue(RadiusOfCircleButtonProperty);
        }

        public static void SetRadiusOfCircleButton(DependencyObject obj, int value)
        {
            obj.SetValue(RadiusOfCircleButtonProperty, value);
        }

        #endregion

        #region CenterProperty

        public static readonly DependencyProperty CenterProperty =
            DependencyProperty.RegisterAttached("Center", typeof(Point),
                typeof(ButtonHelper), new PropertyMetadata(new Point()));

        public static Point GetCenter(DependencyObject obj)
        {
            return (Point)obj.GetValue(CenterProperty);
        }

        public static void SetCenter(DependencyObject obj, Point value)
        {
            obj.SetValue(CenterProperty, value);
        }

        #endregion
    }

    /// <summary>
    /// The stopwatch measures the time since the previous press, and _lastTapLocation stores where
    /// that press landed.
    /// </summary>
    public class DoubleTouchEvent : DependencyObject
    {
        private const double TimeInterval = 1000;
        private readonly Stopwatch _doubleTapStopwatch;
        private Point _lastTapLocation;
        
        public Action<object, TouchEventArgs> TouchEvent;

        public DoubleTouchEvent()
        {
            _doubleTapStopwatch = new Stopwatch();
        }

        public static double GetDistanceBetweenPoints(Point oldPoint, Point newPoint)
        {
            double xSquare = oldPoint.X - newPoint.X;
            double ySquare = oldPoint.Y - newPoint.Y;
            return Math.Sqrt(xSquare * xSquare + ySquare * ySquare);
        }

        /// <summary>
        /// This press is compared with the previous one and then becomes the reference. Example: a
        /// press at (10,10), then one at (50,40) 300 ms later, gives a distance of 50, under 100,
        /// and 300 ms, under 1000, so the result is true. A third quick press is compared with the
        /// second, so it can return true again.
        /// </summary>
        public bool IsDoubleTap(StylusDownEventArgs e)
        {
            // The position is taken from the first stylus point relative to the main window, so
            // the 100-unit limit is measured in that window's units.
            Point newPoint = e.GetStylusPoints(System.Windows.Application.Current.MainWindow).FirstOrDefault().ToPoint();
            bool isDistanceShort = GetDistanceBetweenPoints(newPoint, _lastTapLocation) < 100;
            _lastTapLocation = newPoint;
            TimeSpan spendTime = _doubleTapStopwatch.Elapsed;
            Console.WriteLine("distance:" + isDistanceShort);
            Console.WriteLine("TotalTime:" + spendTime.TotalMilliseconds);
            _doubleTapStopwatch.Restart();
            // A zero span comes from the never-started stopwatch, so the first press on an element
            // is always rejected.
            bool isTimeIntervalEnough = spendTime != TimeSpan.Zero && spendTime <TimeSpan.FromMilliseconds(TimeInterval);
            return (isDistanceShort && isTimeIntervalEnough);
        }
    }

    /// <summary>
    /// The press handler, the release handler and the timer callback share this state. HoldTime is
    /// in seconds.
    /// </summary>
    public class HoldEvent : DependencyObject
    {
        public Timer Timer { get; set; }     // 按压按钮时间计时器

        public bool IsHoldEvent { get; set; }       // 是否处理长按事件

        public double HoldTime { get; set; }        // 持续按压时间

        public Action<object, StylusDownEventArgs> HoldDown { get; set; }        // 长按触发的事件

        public HoldEvent(Action<object, StylusDownEventArgs> holdDown, double time)
        {
            HoldDown = holdDown;
            HoldTime = time;
        }

        public HoldEvent() { }
    }
}
