using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using HidLibrary;
using Sytazo.Mcu;

namespace EasiCamera.Util
{
    /// <summary>
    /// Finds the HID devices of the machine and asks one of them a question (the smart-board probe).
    /// </summary>
    public static class HardwareRecognizer
    {
        /// <summary>
        /// Whether this machine is an interactive whiteboard: one with the board MCU.
        /// </summary>
        public static bool IsIwb => McuHunter.FindMcu();

        /// <summary>
        /// Whether a HID device with this product and vendor id is present.
        /// </summary>
        public static bool Find(int pid, int vid)
        {
            return HidDevices.Enumerate().Any(d => d.Attributes.VendorId == vid && d.Attributes.ProductId == pid);
        }

        /// <summary>
        /// The device paths of all HID devices.
        /// </summary>
        public static IEnumerable<string> GetDeviceList()
        {
            return HidDevices.Enumerate().Select(d => d.DevicePath).ToList();
        }

        /// <summary>
        /// Writes the report (padded or cut to reportLength bytes) to the device at devicePath with
        /// these ids, waits for its next input report and hands that to answer. Blocks until the
        /// answer comes; does nothing when no such device is present or the write fails.
        /// </summary>
        public static void Confirm(int vid, int pid, string devicePath, int reportLength, byte[] report, Action<byte[]> answer)
        {
            var device = HidDevices.Enumerate().FirstOrDefault(d =>
                d.DevicePath == devicePath && d.Attributes.VendorId == vid && d.Attributes.ProductId == pid);
            if (device == null)
            {
                return;
            }
            using (device)
            using (var answered = new ManualResetEventSlim())
            {
                device.OpenDevice(DeviceMode.NonOverlapped, DeviceMode.NonOverlapped, ShareMode.ShareRead | ShareMode.ShareWrite);
                Array.Resize(ref report, reportLength);
                if (!device.WriteAsync(report, 500).Result)
                {
                    return;
                }
                byte[] data = null;
                device.ReadReport(r =>
                {
                    data = r.Data;
                    answered.Set();
                });
                answered.Wait();
                if (data != null && data.Length > 0)
                {
                    answer(data);
                }
            }
        }
    }
}
