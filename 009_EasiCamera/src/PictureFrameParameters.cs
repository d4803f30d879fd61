/*
 * Holds per-frame capture options (automatic brightness, automatic focus, pause state and usage
 * mode) for binding. Each setter compares before assigning and raises PropertyChanged only on an
 * actual change, so assigning the current value notifies no one. Nothing here is read from or
 * written to configuration, so each instance starts from the constructor defaults.
 */
using System.ComponentModel;

namespace EasiCamera
{
    public class PictureFrameParameters:INotifyPropertyChanged
    {
        private bool _autoBrightness;
        private bool _autoFocus;
        private bool _isPause;
        private UsageMode _usageMode;

        /// <summary>
        /// Defaults are auto focus and auto brightness on, capture not paused, and PhotoMode as the
        /// usage mode.
        /// </summary>
        public PictureFrameParameters()
        {
            _autoFocus = true;
            _autoBrightness = true;
            _usageMode = UsageMode.PhotoMode;
        }

        public bool AutoBrightness
        {
            get { return _autoBrightness; }
            set
            {
                if (_autoBrightness != value)
                {
                    _autoBrightness = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AutoBrightness)));
                }
            }
        }

        public bool AutoFocus
        {
            get { return _autoFocus; }
            set
            {
                if (_autoFocus != value)
                {
                    _autoFocus = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AutoFocus)));
                }
            }
        }

        /// <summary>
        /// 是否暂停当前视频捕获
        /// </summary>
        public bool IsPause
        {
            get { return _isPause; }
            set
            {
                // Only a real change to the pause flag is announced, so listeners are not notified
                // twice when the same state is assigned again.
                if (_isPause != value)
                {
                    _isPause = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsPause)));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 当前使用模式
        /// </summary>
        public UsageMode UserUsageMode
        {
            get { return _usageMode; }
            set
            {
                // Assigning the mode already in use raises no PropertyChanged.
                if (_usageMode != value)
                {
                    _usageMode = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UserUsageMode)));
                }
            }
        }
    }
}
