// Stand-in for the maker's device manipulation input (Sytazo.Windows.Input.DeviceManipulationInputSource): only the members EasiCamera calls.
using System;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Windows.Input
{
    public enum VirtualDeviceType
    {
        Touch,
        MouseEx
    }

    public class DeviceManipulationEventArgs<T> : EventArgs where T : InputEventArgs
    {
        public DeviceManipulationEventArgs(T originEventArgs)
        {
            OriginEventArgs = originEventArgs;
            VirtualType = originEventArgs.Device is MouseDevice ? VirtualDeviceType.MouseEx : VirtualDeviceType.Touch;
        }

        public T OriginEventArgs { get; }

        public VirtualDeviceType VirtualType { get; }
    }

    public class DeviceManipulationStartingEventArgs : DeviceManipulationEventArgs<ManipulationStartingEventArgs>
    {
        public DeviceManipulationStartingEventArgs(ManipulationStartingEventArgs e) : base(e)
        {
        }
    }

    public class DeviceManipulationDeltaEventArgs : DeviceManipulationEventArgs<ManipulationDeltaEventArgs>
    {
        public DeviceManipulationDeltaEventArgs(ManipulationDeltaEventArgs e) : base(e)
        {
        }
    }

    public class DeviceManipulationCompletedEventArgs : DeviceManipulationEventArgs<ManipulationCompletedEventArgs>
    {
        public DeviceManipulationCompletedEventArgs(ManipulationCompletedEventArgs e) : base(e)
        {
        }
    }

    /// <summary>
    /// Passes on the element's manipulation events, telling whether a mouse made them.
    /// </summary>
    public class DeviceManipulationInputSource
    {
        public DeviceManipulationInputSource(UIElement element)
        {
            element.ManipulationStarting += (sender, e) =>
                ManipulationStarting?.Invoke(sender, new DeviceManipulationStartingEventArgs(e));
            element.ManipulationDelta += (sender, e) =>
                ManipulationDelta?.Invoke(sender, new DeviceManipulationDeltaEventArgs(e));
            element.ManipulationCompleted += (sender, e) =>
                ManipulationCompleted?.Invoke(sender, new DeviceManipulationCompletedEventArgs(e));
        }

        public event EventHandler<DeviceManipulationStartingEventArgs> ManipulationStarting;

        public event EventHandler<DeviceManipulationDeltaEventArgs> ManipulationDelta;

        public event EventHandler<DeviceManipulationCompletedEventArgs> ManipulationCompleted;
    }
}
