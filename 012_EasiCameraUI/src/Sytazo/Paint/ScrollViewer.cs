/*
 * Replaces WPF's own touch manipulation handling in a ScrollViewer with events from a
 * DeviceManipulationInputSource. The three overridden manipulation hooks do nothing; the device
 * source's handlers call the base ScrollViewer implementation directly with the starting, delta
 * and completed arguments. A manipulation counts as a scroll only after a starting event from a
 * device whose virtual type is not MouseEx sets IsScrollStarted. If MouseEx input arrives during
 * that scroll, the scroll ends by passing a prebuilt, zero-motion completed argument to the base
 * handler. Translate and VisibleBounds let outside code move and read the viewport in the same
 * units as the scroll offsets.
 */
namespace Sytazo.Paint {
    using Sytazo.Mathematics;
    using Sytazo.Windows.Input;
    using Sytazo.Windows.Media;
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// <see cref="ScrollViewer"/> inherited
    /// </summary>
    [Obsolete("升级paint后请使用paint中的scrollviewer")]
    public class ScrollViewer: System.Windows.Controls.ScrollViewer, ISupportManipulationControl, IScrollTranslatorControl{

        /// <summary>
        /// 当前可见区域
        /// </summary>
        public Rect VisibleBounds => 
            new Rect(new Point(this.HorizontalOffset, this.VerticalOffset), new Size(this.ViewportWidth, this.ViewportHeight));

        /// <summary>
        /// Built on the first non-MouseEx manipulation start and never rebuilt afterwards. Later
        /// aborts therefore reuse the device, timestamp and container captured at that first start.
        /// </summary>
        private ManipulationCompletedEventArgs _fakeManipulationCompletedEventArgs;

        /// <summary>
        /// 通过设备操作输入源处理触摸操作
        /// </summary>
        public ScrollViewer() {
            // The input source receives this control. Only the handlers subscribed here reach the
            // base manipulation logic, because the overrides at the bottom of the class do
            // nothing.
            Sytazo.Windows.Input.DeviceManipulationInputSource deviceManipulationInputSource = new DeviceManipulationInputSource(this);
            deviceManipulationInputSource.ManipulationStarting += DeviceManipulationInputSource_ManipulationStarting;
            deviceManipulationInputSource.ManipulationDelta += DeviceManipulationInputSource_ManipulationDelta;
            deviceManipulationInputSource.ManipulationCompleted += DeviceManipulationInputSource_ManipulationCompleted;
            this.TouchMove += ScrollViewer_TouchMove;
        }


        private void ScrollViewer_TouchMove(object sender, TouchEventArgs e) {
        }


        private bool IsScrollStarted { get; set; }


        void DeviceManipulationInputSource_ManipulationCompleted(object sender, DeviceManipulationCompletedEventArgs e) {

            // A MouseEx completion only ends a scroll that is already running, using the cached
            // zero-motion arguments. Real completions from other devices go to the base class only
            // while IsScrollStarted is set.
            if (e.VirtualType == VirtualDeviceType.MouseEx) {
                if (IsScrollStarted) {
                    CleanManipulation();
                }
                return;
            }

            if (IsScrollStarted) {
                base.OnManipulationCompleted(e.OriginEventArgs);
            }
        }

        void DeviceManipulationInputSource_ManipulationDelta(object sender, DeviceManipulationDeltaEventArgs e) {

            // A MouseEx delta during a scroll cancels that scroll instead of moving it. Without
            // this step, mixed input could keep panning from a stale touch manipulation.
            if (e.VirtualType == VirtualDeviceType.MouseEx) {
                if (IsScrollStarted) {
                    CleanManipulation();
                }
                return;
            }

            if (IsScrollStarted) {
                base.OnManipulationDelta(e.OriginEventArgs);
            }
        }

        void DeviceManipulationInputSource_ManipulationStarting(object sender, DeviceManipulationStartingEventArgs e) {

            if (e.VirtualType == VirtualDeviceType.MouseEx) {
                return;
            }
            // The flag is set before the base call, so delta and completed events that arrive from
            // here on are forwarded.
            IsScrollStarted = true;
            base.OnManipulationStarting(e.OriginEventArgs);
            // Called after the base starting call so the fake arguments are ready before any
            // MouseEx input could need them.
            NewFakeDeviceManipulationStartingEventArgs(e);
        }

        private void NewFakeDeviceManipulationStartingEventArgs(DeviceManipulationStartingEventArgs e) {

            // Only the first call builds the arguments; every later call returns here.
            if (_fakeManipulationCompletedEventArgs != null) {
                return;
            }

            InputDevice inputDevice = e.OriginEventArgs.Device;
            int timestamp = e.OriginEventArgs.Timestamp;
            IInputElement manipulationContainer = e.OriginEventArgs.ManipulationContainer;
            Point manipulationOrigin = new Point();
            ManipulationDelta totalDelta = new ManipulationDelta(new Vector(), 0, new Vector(), new Vector());
            ManipulationVelocities finalVelocities = new ManipulationVelocities(new Vector(), 0, new Vector());

            Type manipulationCompletedEventArgsType = typeof(ManipulationCompletedEventArgs);
            // Takes the first constructor reflection reports and passes, in order: device,
            // timestamp, container, an origin of (0,0), a zero ManipulationDelta, zero velocities
            // and false.
            var constructors = manipulationCompletedEventArgsType.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var constructor = constructors[0];
            _fakeManipulationCompletedEventArgs = (ManipulationCompletedEventArgs)constructor.Invoke(new Object[]
                { inputDevice, timestamp, manipulationContainer,
                manipulationOrigin, totalDelta, finalVelocities, false });
        }

        private void CleanManipulation() {
            // Gives the base ScrollViewer a completion with zero delta and zero velocity, so the
            // scroll stops in place. Clearing the flag then blocks further deltas until a new
            // non-MouseEx start.
            base.OnManipulationCompleted(_fakeManipulationCompletedEventArgs);
            IsScrollStarted = false;
        }


        /// <summary>
        /// 提供给外部调用的方法
        /// </summary>
        /// <param name="offset"></param>
        public void Translate(Vector offset) {
            // Each axis is skipped when Nearly.Equals reports its component as zero. For example,
            // an offset of (12, 0) scrolls 12 units right from HorizontalOffset and leaves the
            // vertical offset alone.
            if (!Nearly.Equals(offset.X,0)) {
                ScrollToHorizontalOffset(HorizontalOffset + offset.X);
            }
            if (!Nearly.Equals(offset.Y, 0)) {
                ScrollToVerticalOffset(VerticalOffset + offset.Y);
            }
        }


        /// <summary>
        /// These empty overrides keep WPF's routed manipulation events from reaching the base
        /// scrolling code; the device source handlers above are the only path in.
        /// </summary>
        protected override void OnManipulationStarting(ManipulationStartingEventArgs e) {
            }

        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e) {
            }

        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e) {
           }
    }
}
