// Stand-in for the maker's Sytazo.Windows.UsbDevice device-change hook (the shape the guardian calls).
// No WM_DEVICECHANGE reaches a window here, so the devices are the sub-folders of the folder that
// HIDLIBRARY_DEVICES names (see the HidLibrary stand-in): a sub-folder that appears is an arrival,
// raised on the thread that added the hook.
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Sytazo.Windows.UsbDevice
{
    public class UsbDeviceManager
    {
        private const int PollMilliseconds = 250;
        private Timer _timer;
        private string[] _devices;

        public static UsbDeviceManager Instance { get; } = new UsbDeviceManager();

        public event EventHandler<DeviceUpdatedEventArgs> DeviceUpdated;

        public void AddDeviceChangedHook(IntPtr hwnd)
        {
            var context = SynchronizationContext.Current ?? new SynchronizationContext();
            _devices = ListDevices();
            _timer = _timer ?? new Timer(_ =>
            {
                var devices = ListDevices();
                var arrived = devices.Except(_devices).Any();
                _devices = devices;
                if (arrived)
                {
                    context.Post(s => DeviceUpdated?.Invoke(this, new DeviceUpdatedEventArgs(DeviceUpdatedType.Arrival)), null);
                }
            }, null, PollMilliseconds, PollMilliseconds);
        }

        /// <summary>
        /// Window messages carry no device changes here.
        /// </summary>
        public void HwndHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
        }

        private static string[] ListDevices()
        {
            var folder = Environment.GetEnvironmentVariable("HIDLIBRARY_DEVICES");
            return string.IsNullOrEmpty(folder) || !Directory.Exists(folder) ? new string[0] : Directory.GetDirectories(folder);
        }
    }
}
