/*
 * Bindable camera state shown in the UI: display name, main-camera flag, battery level, fluent and
 * autofocus preferences, current resolution, mode and resolution lists. Every setter raises
 * PropertyChanged. Only IsMainCamera skips the notification when the value has not changed, and
 * only code in the same assembly can set it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sytazo.Diagnostics.Annotations;
using Sytazo.IO;

namespace EasiCamera
{
    /// <summary>
    /// 显示在UI界面上的摄像头参数
    /// </summary>
    public class GeneralCameraInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults before any camera data arrives: battery at 100, with fluent mode and autofocus
        /// both on.
        /// </summary>
        private int _batteryInfo = 100;
        private bool _fluentFirst = true;
        private bool _autoFocus = true;
        private string _displayName;
        private bool _isMainCamera;
        private CamResolution _currentResolution;
        private CameraMode _mode;

        /// <summary>
        /// 摄像头名称（用于显示在界面）
        /// </summary>
        public string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 当前控制是否指向该摄像头
        /// </summary>
        public bool IsMainCamera
        {
            get => _isMainCamera;
            // The internal setter keeps the main-camera choice under the control of code in this
            // assembly, while binding can still read and observe it.
            internal set
            {
                if (_isMainCamera == value) return;
                _isMainCamera = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 电池电量信息
        /// </summary>
        public int BatteryInfo
        {
            get => _batteryInfo;
            // Any int is accepted; no range check is made against the default of 100.
            set
            {
                _batteryInfo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 是否优先使用流畅模式
        /// </summary>
        public bool FluentFirst
        {
            get => _fluentFirst;
            set
            {
                _fluentFirst = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 是否自动对焦
        /// </summary>
        public bool AutoFocus
        {
            get => _autoFocus;
            set
            {
                _autoFocus = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 当前分辨率
        /// </summary>
        public CamResolution CurrentResolution
        {
            get => _currentResolution;
            // CamResolution is a struct, so the stored value is a copy. Each assignment is logged
            // in Width*Height form and notifies even if the same resolution is set again.
            set
            {
                _currentResolution = value;
                Log.Info($"设置当前分辨率：{value}");
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 白板演示类型
        /// </summary>
        public CameraMode Mode
        {
            get => _mode;
            set
            {
                _mode = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 包含的摄像头的所有分辨率
        /// </summary>
        public ObservableCollection<CamResolution> Resolutions { get; set; } = new ObservableCollection<CamResolution>();

        /// <summary>
        /// 包含所有的分辨率
        /// </summary>
        public System.Collections.Generic.List<CamResolution> AllResolutions { get; } = new System.Collections.Generic.List<CamResolution>();

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Raised synchronously on the thread that performs the set, with the caller's property
            // name filled in by CallerMemberName.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
