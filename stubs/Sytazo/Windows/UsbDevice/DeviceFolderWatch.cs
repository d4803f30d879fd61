// Part of the stand-in for the maker's Sytazo.Windows.UsbDevice: no WM_DEVICECHANGE reaches a window
// here, so both hooks (UsbDeviceManager, DeviceServiceManager.UsbDeviceUpdated) watch a device folder.
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Sytazo.Windows.UsbDevice
{
    /// <summary>
    /// Polls a list of devices once started: a device that comes is an arrival, one that goes a
    /// removal, raised on the thread that started the watch (through its synchronization context).
    /// </summary>
    internal class DeviceFolderWatch
    {
        private const int PollMilliseconds = 250;
        private readonly Func<string[]> _listDevices;
        private Timer _timer;
        private string[] _devices;

        public DeviceFolderWatch(Func<string[]> listDevices)
        {
            _listDevices = listDevices;
        }

        /// <summary>
        /// The entries that <paramref name="list"/> gives of the folder the environment variable
        /// names; none when it is not set or not there.
        /// </summary>
        public static string[] Entries(string variable, Func<string, string[]> list)
        {
            var folder = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(folder) || !Directory.Exists(folder) ? new string[0] : list(folder);
        }

        public void Start(Action<DeviceUpdatedType> raise)
        {
            var context = SynchronizationContext.Current ?? new SynchronizationContext();
            _devices = _listDevices();
            _timer = _timer ?? new Timer(_ =>
            {
                var devices = _listDevices();
                var arrived = devices.Except(_devices).Any();
                var removed = _devices.Except(devices).Any();
                _devices = devices;
                if (arrived)
                {
                    context.Post(s => raise(DeviceUpdatedType.DeviceArrival), null);
                }
                if (removed)
                {
                    context.Post(s => raise(DeviceUpdatedType.DeviceRemoveComplete), null);
                }
            }, null, PollMilliseconds, PollMilliseconds);
        }
    }
}
