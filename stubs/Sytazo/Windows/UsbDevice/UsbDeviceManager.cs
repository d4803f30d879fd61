// Stand-in for the maker's Sytazo.Windows.UsbDevice device-change hook (the shape the guardian calls).
// No WM_DEVICECHANGE reaches a window here, so the devices are the sub-folders of the folder that
// HIDLIBRARY_DEVICES names (see the HidLibrary stand-in): a sub-folder that appears is an arrival,
// one that goes a removal, raised on the thread that added the hook.
using System;
using System.IO;

namespace Sytazo.Windows.UsbDevice
{
    public class UsbDeviceManager
    {
        private readonly DeviceFolderWatch _watch =
            new DeviceFolderWatch(() => DeviceFolderWatch.Entries("HIDLIBRARY_DEVICES", Directory.GetDirectories));

        public static UsbDeviceManager Instance { get; } = new UsbDeviceManager();

        public event EventHandler<DeviceUpdatedEventArgs> DeviceUpdated;

        public void AddDeviceChangedHook(IntPtr hwnd)
        {
            _watch.Start(type => DeviceUpdated?.Invoke(this, new DeviceUpdatedEventArgs(type)));
        }

        /// <summary>
        /// Window messages carry no device changes here.
        /// </summary>
        public void HwndHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
        }
    }
}
