using System;
using System.Linq;
using HidLibrary;
using Sytazo.IO;
using EasiCamera.Helpers;

namespace EasiCameraGuardian_WinForm
{
    /// <summary>
    /// One Velsatec HID camera channel, found by vendor and product id. Reports start with 0xBB 0xCC
    /// (the 0xAA of the frame is the report id), then the command and its sub-code; the key report
    /// is command 1, and the cover report of the sc13 models, whose number the code does not give,
    /// is taken as command 0x0C (the first the command set leaves free) with 1 for open, 0 for closed.
    /// Events are raised on the reading thread.
    /// </summary>
    public class VelsatecCamService
    {
        private const int CoverCmd = 0x0C;
        private readonly int _vid;
        private readonly int _pid;
        private HidDevice _device;

        public event EventHandler Key3Pressed;
        public event EventHandler CameraCoverOpened;
        public event EventHandler CameraCoverClosed;

        public VelsatecCamService(int vid, int pid)
        {
            _vid = vid;
            _pid = pid;
        }

        /// <summary>
        /// Whether a device with this vendor and product id is present now.
        /// </summary>
        public bool IsHidDeviceExist => HidDevices.Enumerate().Any(IsThisDevice);

        /// <summary>
        /// Set once the device has answered a read since this channel was created.
        /// </summary>
        public bool IsHidEverConnected { get; private set; }

        public void RegisterHidDevice()
        {
            var device = HidDevices.Enumerate().FirstOrDefault(IsThisDevice);
            if (device == null)
            {
                return;
            }
            device.OpenDevice(DeviceMode.NonOverlapped, DeviceMode.NonOverlapped, ShareMode.ShareRead | ShareMode.ShareWrite);
            _device = device;
            device.ReadReport(OnReport);
            Log.Info($"Register HID Device {device.DevicePath}");
        }

        public void ReleaseHidDevice()
        {
            _device?.Dispose();
            _device = null;
        }

        public void WriteCmdToHardware(byte[] cmd)
        {
            _device?.WriteAsync(cmd, 500);
        }

        private bool IsThisDevice(HidDevice device)
        {
            return device.Attributes.VendorId == _vid && device.Attributes.ProductId == _pid;
        }

        private void OnReport(HidReport report)
        {
            // A released device's last read, or a lost device, ends the reading.
            if (report.Reporter != _device || report.ReadStatus != HidDeviceData.ReadStatus.Success)
            {
                return;
            }
            IsHidEverConnected = true;
            var data = report.Data;
            if (data.Length > CommonCommandSet.SubCmdOffset && data[0] == 0xBB && data[1] == 0xCC)
            {
                var sub = data[CommonCommandSet.SubCmdOffset];
                switch (data[CommonCommandSet.MainCmdOffset])
                {
                    case CommonCommandSet.ButtomCmd when sub == 3:
                        Key3Pressed?.Invoke(this, EventArgs.Empty);
                        break;
                    case CoverCmd:
                        (sub == 1 ? CameraCoverOpened : CameraCoverClosed)?.Invoke(this, EventArgs.Empty);
                        break;
                }
            }
            report.Reporter.ReadReport(OnReport);
        }
    }
}
