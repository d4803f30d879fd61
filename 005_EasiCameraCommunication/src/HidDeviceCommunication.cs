/*
 * Keeps one open HID device per vendor/product pair and relays its input reports to DataReport
 * subscribers. RegisterHidDevice opens the device and starts an asynchronous read whose callback,
 * OnReport, re-arms itself while the device stays registered. ReleaseHidDevice removes the entry,
 * which stops that cycle, and disposes the device. WriteCmdToHardware and TestConnection look the
 * device up by the same pair and log, or return false, when it is not registered.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Sytazo;
using Sytazo.IO;
using Sytazo.Diagnostics.Annotations;
using HidLibrary;

namespace EasiCamera.Communication
{
    public static class HidDeviceCommunication
    {
        /// <summary>
        /// Keyed by a Size whose width is the vendor id and height the product id, so each pair
        /// maps to at most one device. Registering the same pair again replaces the entry.
        /// </summary>
        private static readonly ConcurrentDictionary<Size, HidDevice> DevicesDic = new ConcurrentDictionary<Size, HidDevice>();

        public static event EventHandler<HidReport> DataReport;

        #region Event method for HidLibrary

        /// <summary>
        /// 注册设备
        /// </summary>
        /// <param name="vid">vendorId</param>
        /// <param name="pid">productId</param>
        /// <returns>true：创建成功；false：创建失败。</returns>
        public static bool RegisterHidDevice(int vid, int pid)
        {
            var result = false;
            try
            {
                var hidDevices = HidDevices.Enumerate()
                    .Where(x => x.Attributes.VendorId == vid && x.Attributes.ProductId == pid).ToList();
                // Prefers a device whose lower-cased path contains "&col01"; if none does, the
                // first matching device is used.
                var device = hidDevices.FirstOrDefault(x => x.DevicePath.ToLowerInvariant().Contains(@"&col01")) ??
                              hidDevices.FirstOrDefault();
                if (device != null)
                {
                    var key = new Size(vid, pid);
                    // The entry is stored before the device is opened, so if OpenDevice or
                    // ReadReport throws, the entry stays in the dictionary while the method
                    // returns false.
                    DevicesDic[key] = device;
                    // Opened non-overlapped for both reads and writes, with shared read and write
                    // access so other handles to the device can stay open.
                    device.OpenDevice(DeviceMode.NonOverlapped, DeviceMode.NonOverlapped, ShareMode.ShareRead | ShareMode.ShareWrite);
                    // Starts the first read; every later read is queued from OnReport.
                    device.ReadReport(OnReport);
                    Log.Info($"Register HID Device succeed......{device.DevicePath}");
                    result = true;
                }
                else
                {
                    Log.Info($"HID Device not found. {pid} {vid}");
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Register HID Device Error: " + ex);
            }

            return result;
        }

        //如果当前操作的设备返回了报告，则处理报告任务
        private static void OnReport(HidReport report)
        {
            try
            {
                // Subscribers run on the thread that delivered the report, before the next read is
                // queued. If a handler throws, the exception is logged and no further read is
                // queued for that device.
                DataReport?.Invoke(report.Reporter, report);
                // Re-arms only while the reporter is still a registered device and the read did
                // not report NotConnected. ReleaseHidDevice removing the entry is what ends the
                // loop.
                if (DevicesDic.Values.Contains(report.Reporter) && report.ReadStatus != HidDeviceData.ReadStatus.NotConnected)
                    report.Reporter.ReadReport(OnReport);
            }
            catch (Exception ex)
            {
                Log.Warn("Occur exception in Hid device onreport.", ex);
            }
        }

        /// <summary>
        /// Calls to this method are kept only in builds that define DEBUG. It appends a
        /// time-stamped line to a desktop log file named after the process start time in 12-hour
        /// "hh.mm.ss" form. It retries for as long as the append throws IOException, and other
        /// exceptions propagate.
        /// </summary>
        [Conditional("DEBUG")]
        private static void LogD(string text)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            var folderPath = System.IO.Path.Combine(folder, "EasiCameraLogs");
            var filePath = System.IO.Path.Combine(folderPath,
                Process.GetCurrentProcess().StartTime.ToString("hh.mm.ss") + ".log");
            var message = $"[{DateTime.Now.ToString("hh:mm:ss")}] " + text;
            message += "\r\n";
            while (true)
            {
                try
                {
                    if (!System.IO.Directory.Exists(folderPath))
                        System.IO.Directory.CreateDirectory(folderPath);
                    System.IO.File.AppendAllText(filePath, message);
                    break;
                }
                catch (System.IO.IOException)
                {
                    continue;
                }
            }
        }
        /// <summary>
        /// 释放一个Device
        /// </summary>
        /// <param name="vid">vendorId</param>
        /// <param name="pid">productId</param>
        public static void ReleaseHidDevice(int vid, int pid)
        {
            var key = new Size(vid, pid);
            if (DevicesDic.ContainsKey(key))
            {
                var hidDevice = DevicesDic[key];
                
                // Dispose runs on a pool thread, so the method returns without waiting for it.
                Task.Run(() =>
                {
                    hidDevice.Dispose();
                });
                // The entry is nulled and then removed, so from here on the registration check in
                // OnReport fails and no new read is queued.
                DevicesDic[key] = null;
                if (DevicesDic.TryRemove(key, out var _))
                {
                    Log.Info("[ReleaseHidDevice] Has release Hid Device.");
                }
                else
                {
                    Log.Info("[ReleaseHidDevice] Remove From Dict Failed.");
                }
            }
            else
            {
                Log.Info($"[ReleaseHidDevice] Can not find the hid device, vid:{vid:X4}, pid:{pid:X4}");
            }
        }

        public static async Task WriteCmdToHardware(int vid, int pid, byte[] cmd)
        {
            var key = new Size(vid, pid);
            if (DevicesDic.ContainsKey(key))
            {
                // Waits for WriteAsync with a timeout of 500 and only logs a false result. The
                // caller is told neither about a failed write nor about a missing device.
                if (!await DevicesDic[key].WriteAsync(cmd, 500))
                {
                    Log.Info($"WriteCmdToHardware Failed! data: {cmd}");
                }
            }
            else
            {
                Log.Info($"Can not find the hid device, vid:{vid:X4}, pid:{pid:X4}");
            }
        }


        /// <summary>
        /// 测试链路
        /// </summary>
        /// <param name="vid">vendorId</param>
        /// <param name="pid">productId</param>
        /// <returns></returns>
        public static async Task<bool> TestConnection(int vid, int pid)
        {
            var result = false;
            await Task.Run(() =>
            {
                var key = new Size(vid, pid);
                if (DevicesDic.ContainsKey(key))
                {
                    var hidDevice = DevicesDic[key];
                    // A successful serial-number read is taken as a working link, and an
                    // unregistered pair leaves the result false. The read runs on a pool thread so
                    // the caller's thread is not blocked.
                    result = hidDevice.ReadSerialNumber(out var _);
                }
            });
            return result;
        }
        #endregion 
    }
}
