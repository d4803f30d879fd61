/*
 * Tracks one camera's firmware update for data binding. Identity values are fixed at construction,
 * and display values raise PropertyChanged when they change. As an IProgress it receives download
 * reports and turns each into a whole percentage on the WPF dispatcher.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Sytazo.Net.Http;
using EasiCamera.Annotations;

namespace EasiCamera
{
    public class CameraFirmwareOtaItem : INotifyPropertyChanged, IProgress<DownloadProgress>
    {
        private string _cameraDisplayName;
        private string _currentMcuVersion;
        private int _downloadProgress;
        private FirmwareState _currentFirmwareState;
        /// <summary>
        /// New items start updatable; the other state fields keep their defaults until set.
        /// </summary>
        private bool _canUpdate = true;

        public CameraFirmwareOtaItem(string devicePath, string resourceKey, VelsatecCameraType cameraType)
        {
            DevicePath = devicePath;
            ResourceKey = resourceKey;
            CameraType = cameraType;
        }

        public string DevicePath { get; }

        public string CameraDisplayName
        {
            get => _cameraDisplayName;
            set
            {
                // Each setter returns early on an unchanged value, so repeated assignments raise
                // no event; string equality here is ordinal.
                if (value == _cameraDisplayName) return;
                _cameraDisplayName = value;
                OnPropertyChanged(nameof(CameraDisplayName));
            }
        }

        public string CurrentMcuVersion
        {
            get => _currentMcuVersion;
            set
            {
                if (value == _currentMcuVersion) return;
                _currentMcuVersion = value;
                OnPropertyChanged(nameof(CurrentMcuVersion));
            }
        }

        public int DownloadProgress
        {
            get => _downloadProgress;
            set
            {
                if (value == _downloadProgress) return;
                _downloadProgress = value;
                OnPropertyChanged(nameof(DownloadProgress));
            }
        }

        public FirmwareState CurrentFirmwareState
        {
            get => _currentFirmwareState;
            set
            {
                if (value == _currentFirmwareState) return;
                _currentFirmwareState = value;
                OnPropertyChanged(nameof(CurrentFirmwareState));
            }
        }

        public bool CanUpdate
        {
            get => _canUpdate;
            set
            {
                if (value == _canUpdate) return;
                _canUpdate = value;
                OnPropertyChanged(nameof(CanUpdate));
            }
        }

        public string ResourceKey { get; }
        public VelsatecCameraType CameraType { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The event fires on whichever thread ran the setter; Report assigns DownloadProgress
            // through the dispatcher, so that change arrives on the UI thread.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// May be called from any thread; InvokeAsync queues the update and returns without
        /// waiting.
        /// </summary>
        public void Report(DownloadProgress value)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // Computes current / total * 100 in double and truncates to int, e.g. 512 of 2048
                // gives 25. A total of zero or less yields 0 instead of dividing by it.
                DownloadProgress = value.TotalProgress <= 0 ? 0 : (int)(value.CurrentProgress * 1d / value.TotalProgress * 100);
            });
        }
    }
}
