// Stand-in for the HidLibrary package: USB HID devices can't be reached here, so the devices come
// from a folder. The environment variable HIDLIBRARY_DEVICES names it; each sub-folder is one device
// whose name holds "vid_XXXX&pid_XXXX" (hex). Files dropped into its "in" folder are the device's
// input reports (read in name order, then deleted); every write is appended to its "written.txt" as
// one line of hex bytes. No variable or no folder: no devices.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace HidLibrary
{
    /// <summary>
    /// Enumerate rebuilds the devices from the folder on each call, and each HidDevice works on its
    /// folder's files instead of a system handle, which HidLibrary opens.
    /// </summary>
    public static class HidDevices
    {
        public const string FolderVariable = "HIDLIBRARY_DEVICES";

        public static IEnumerable<HidDevice> Enumerate()
        {
            var folder = Environment.GetEnvironmentVariable(FolderVariable);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return Enumerable.Empty<HidDevice>();
            }
            return Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal)
                .Select(d => new { Path = d, Match = Regex.Match(Path.GetFileName(d), "vid_([0-9a-f]{4})&pid_([0-9a-f]{4})", RegexOptions.IgnoreCase) })
                .Where(d => d.Match.Success)
                .Select(d => new HidDevice(d.Path, int.Parse(d.Match.Groups[1].Value, NumberStyles.HexNumber), int.Parse(d.Match.Groups[2].Value, NumberStyles.HexNumber)))
                .ToList();
        }
    }

    public enum DeviceMode
    {
        NonOverlapped = 0,
        Overlapped = 1
    }

    [Flags]
    public enum ShareMode
    {
        Exclusive = 0,
        ShareRead = 1,
        ShareWrite = 2
    }

    public class HidDeviceAttributes
    {
        public int VendorId { get; internal set; }
        public int ProductId { get; internal set; }
    }

    public class HidDeviceData
    {
        public enum ReadStatus
        {
            Success = 0,
            WaitTimedOut = 1,
            WaitFail = 2,
            NoDataRead = 3,
            ReadError = 4,
            NotConnected = 5
        }
    }

    public class HidReport
    {
        public HidReport(HidDevice reporter, byte[] data, HidDeviceData.ReadStatus status)
        {
            Reporter = reporter;
            Data = data;
            ReadStatus = status;
        }

        public HidDevice Reporter { get; }
        public byte[] Data { get; }
        public HidDeviceData.ReadStatus ReadStatus { get; }
    }

    public delegate void ReadReportCallback(HidReport report);

    public class HidDevice : IDisposable
    {
        private const int PollMilliseconds = 20;
        private readonly CancellationTokenSource _disposed = new CancellationTokenSource();
        private readonly object _writeLock = new object();
        private readonly object _readLock = new object();

        internal HidDevice(string devicePath, int vendorId, int productId)
        {
            DevicePath = devicePath;
            Attributes = new HidDeviceAttributes { VendorId = vendorId, ProductId = productId };
        }

        public string DevicePath { get; }
        public HidDeviceAttributes Attributes { get; }
        public bool IsOpen { get; private set; }
        public bool IsConnected => Directory.Exists(DevicePath);

        /// <summary>
        /// The three modes are ignored and no handle is opened; the device counts as open only if
        /// its folder exists, where HidLibrary opens a system handle with these modes.
        /// </summary>
        public void OpenDevice(DeviceMode readMode, DeviceMode writeMode, ShareMode shareMode)
        {
            IsOpen = IsConnected;
        }

        /// <summary>Waits on a worker thread for the next input report and hands it to the callback.</summary>
        public void ReadReport(ReadReportCallback callback)
        {
            Task.Run(async () =>
            {
                var inbox = Path.Combine(DevicePath, "in");
                while (!_disposed.IsCancellationRequested)
                {
                    if (!IsConnected)
                    {
                        callback(new HidReport(this, new byte[0], HidDeviceData.ReadStatus.NotConnected));
                        return;
                    }
                    var next = Directory.Exists(inbox) ? Directory.GetFiles(inbox).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault() : null;
                    if (next != null)
                    {
                        // Taken and handed on under the lock Dispose takes: a device disposed
                        // meanwhile leaves the report to the next reader.
                        lock (_readLock)
                        {
                            if (!_disposed.IsCancellationRequested)
                            {
                                var data = File.ReadAllBytes(next);
                                File.Delete(next);
                                callback(new HidReport(this, data, HidDeviceData.ReadStatus.Success));
                            }
                        }
                        return;
                    }
                    try
                    {
                        await Task.Delay(PollMilliseconds, _disposed.Token);
                    }
                    catch (TaskCanceledException)
                    {
                        return;
                    }
                }
            });
        }

        /// <summary>
        /// The timeout is ignored, so the append never times out.
        /// </summary>
        public Task<bool> WriteAsync(byte[] data, int timeout)
        {
            return Task.Run(() =>
            {
                if (!IsOpen || !IsConnected || _disposed.IsCancellationRequested)
                {
                    return false;
                }
                lock (_writeLock)
                {
                    File.AppendAllText(Path.Combine(DevicePath, "written.txt"), BitConverter.ToString(data).Replace('-', ' ') + Environment.NewLine);
                }
                return true;
            });
        }

        /// <summary>
        /// The bytes are the folder name in UTF-16, not the serial that HidLibrary reads from the
        /// hardware; they are set even when false is returned.
        /// </summary>
        public bool ReadSerialNumber(out byte[] data)
        {
            data = System.Text.Encoding.Unicode.GetBytes(Path.GetFileName(DevicePath));
            return IsOpen && IsConnected;
        }

        public void Dispose()
        {
            lock (_readLock)
            {
                IsOpen = false;
                _disposed.Cancel();
            }
        }

        public override string ToString()
        {
            return DevicePath;
        }
    }
}
