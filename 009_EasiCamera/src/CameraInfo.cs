/*
 * Wraps a DirectShow capture device as a camera entry. Name and path come from the device, sorting
 * is by name, and CameraInfoComparer treats two entries as equal by device path.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using DirectShowLib;

namespace EasiCamera
{
    public class CameraInfo : GeneralCameraInfo, IComparable<CameraInfo>
    {
        private readonly DsDevice _dsDevice;
        private string _mcuVersion;

        public static event EventHandler<CameraInfo> OnMcuVersionChanged;

        public DsDevice CaptureDevice => _dsDevice;

        public string Name => _dsDevice?.Name;

        public string DevicePath => _dsDevice?.DevicePath;

        public string McuVersion
        {
            get => _mcuVersion;
            set
            {
                // Every assignment raises the static event with a null sender and this item as
                // argument, even if the version is unchanged.
                _mcuVersion = value;
                OnMcuVersionChanged?.Invoke(null, this);
            }
        }

        /// <summary>
        /// The parameterless form leaves the device null, so Name and DevicePath return null.
        /// </summary>
        public CameraInfo() { }

        public CameraInfo([NotNull] DsDevice device)
        {
            if (device == null)
            {
                throw new ArgumentNullException();
            }
            this._dsDevice = device;
            DisplayName = _dsDevice.Name;
        }

        public override string ToString()
        {
            return this.Name;
        }

        public int CompareTo(CameraInfo other)
        {
            // A null other, or one with no name, returns -1 and sorts this item first. Otherwise
            // names compare case-insensitively, e.g. "cam A" equals "CAM a".
            if (other?.Name == null)
            {
                return -1;
            }
            return string.Compare(this.Name, other.Name, StringComparison.InvariantCultureIgnoreCase);
        }
    }

    /// <summary>
    /// Comparer for <see cref="CameraInfo"/>.
    /// </summary>
    public class CameraInfoComparer : IEqualityComparer<CameraInfo>
    {
        public bool Equals(CameraInfo x, CameraInfo y)
        {
            // Two null arguments compare as unequal.
            return x != null
                && y != null
                && x.DevicePath == y.DevicePath;
        }

        public int GetHashCode(CameraInfo obj)
        {
            // Requires a non-null DevicePath, since GetHashCode is called on it directly.
            return obj.DevicePath.GetHashCode();
        }
    }
}
