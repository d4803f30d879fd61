// Stand-in for the maker's USB device notices (Sytazo.Windows.UsbDevice) in the shape EasiCamera.UI calls:
// DeviceServiceManager.UsbDeviceUpdated. No device notices come here, so DeviceUpdated is never raised.
// The event arguments and update types are shared with the guardian's UsbDeviceManager.
using System;

namespace Sytazo.Windows.UsbDevice
{
    /// <summary>
    /// What happened to a device (the WM_DEVICECHANGE event); the removal names are one value.
    /// </summary>
    public enum DeviceUpdatedType
    {
        DeviceArrival = 0x8000,
        Arrival = DeviceArrival,
        DeviceRemoveComplete = 0x8004,
        DeviceRemoved = DeviceRemoveComplete,
        DbtDeviceremovecomplete = DeviceRemoveComplete,
        Remove = DeviceRemoveComplete
    }

    public class DeviceUpdatedEventArgs : EventArgs
    {
        public DeviceUpdatedEventArgs(DeviceUpdatedType type)
        {
            UsbDeviceUpdatedType = type;
        }

        public DeviceUpdatedType UsbDeviceUpdatedType { get; }

        /// <summary>The name the guardian reads.</summary>
        public DeviceUpdatedType UsbUpdatedType => UsbDeviceUpdatedType;
    }

    /// <summary>
    /// Tells when USB devices come and go, from the device-change messages of a window.
    /// </summary>
    public class UsbDeviceUpdatedService
    {
        public event EventHandler<DeviceUpdatedEventArgs> DeviceUpdated;

        /// <summary>
        /// Listens to the window's device-change messages; true when it listens.
        /// </summary>
        public bool AddDeviceChangedHook(object window) => window != null;
    }

    public static class DeviceServiceManager
    {
        public static UsbDeviceUpdatedService UsbDeviceUpdated { get; } = new UsbDeviceUpdatedService();
    }
}
