// Stand-in for the maker's USB device notices (Sytazo.Windows.UsbDevice) in the shape EasiCamera.UI calls:
// DeviceServiceManager.UsbDeviceUpdated. No WM_DEVICECHANGE reaches a window here, so the devices are the
// cameras, the files of the folder that WPFMEDIAKIT_VIDEO_DEVICES names (see the WPFMediaKit stand-in):
// once hooked, a file that appears is an arrival, one that goes a removal, raised on the thread that added
// the hook. The event arguments and update types are shared with the guardian's UsbDeviceManager.
using System;
using System.IO;

namespace Sytazo.Windows.UsbDevice
{
    /// <summary>
    /// What happened to a device (the WM_DEVICECHANGE event).
    /// </summary>
    public enum DeviceUpdatedType
    {
        DeviceArrival = 0x8000,
        DeviceRemoveComplete = 0x8004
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
        private readonly DeviceFolderWatch _watch =
            new DeviceFolderWatch(() => DeviceFolderWatch.Entries("WPFMEDIAKIT_VIDEO_DEVICES", Directory.GetFiles));

        public event EventHandler<DeviceUpdatedEventArgs> DeviceUpdated;

        /// <summary>
        /// Listens to the window's device-change messages; true when it listens.
        /// </summary>
        public bool AddDeviceChangedHook(object window)
        {
            if (window == null)
            {
                return false;
            }
            _watch.Start(type => DeviceUpdated?.Invoke(this, new DeviceUpdatedEventArgs(type)));
            return true;
        }
    }

    public static class DeviceServiceManager
    {
        public static UsbDeviceUpdatedService UsbDeviceUpdated { get; } = new UsbDeviceUpdatedService();
    }
}
