/*
 * Holds capture settings for the camera preview and raises PropertyChanged so bound views and
 * camera logic can react. Some values are stored on this instance, while PreferHighFrameRate,
 * denoise support and the denoise on/off switch are read from or written through to
 * EC.AppConfig.ConfigData, so they persist with that configuration. Denoise support stays unknown
 * until CheckDenoiseSupported has completed, and DenoiseSupported and DenoiseEnable treat unknown
 * as unsupported.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Sytazo.IO;
using Sytazo.Linq;
using DirectShowLib;

namespace EasiCamera
{
    public class CaptureParameters :INotifyPropertyChanged
    {
        /// <summary>
        /// Null means support has not been determined yet; it is set only by CheckDenoiseSupported.
        /// </summary>
        private bool? _denoiseSupported;
        private bool _fluencyFirst;
        private bool _preferHighFrameRate;
        private bool _isHighQualityEnabled;
        private bool _isCameraFlipHDefault;
        private bool _isHighQualityEnable;

        /// <summary>
        /// Returns false, and logs, when read before CheckDenoiseSupported has finished.
        /// </summary>
        public bool DenoiseSupported {
            get {
                if (_denoiseSupported.HasValue) {
                    return _denoiseSupported.GetValueOrDefault();
                }
                else {
                    Log.Info("CheckDenoiseSupported doesn't finish.");
                    return false;
                }
            }
        }

        /// <summary>
        /// The configured DenoiseEnabled value acts as a cache: 0 means unknown, 1 supported, and
        /// any other nonzero value unsupported. For example, -1 sets support to false without
        /// calling the SDK. Only 0 triggers the RectificationSdkProxy check, whose result is
        /// written back as 1 or -1 so later runs skip the check.
        /// </summary>
        public async Task<bool> CheckDenoiseSupported()
        {
            if (EC.AppConfig.ConfigData.DenoiseEnabled != 0)
            {
               _denoiseSupported = EC.AppConfig.ConfigData.DenoiseEnabled == 1 ? true : false;
                return _denoiseSupported.Value;
            }
            _denoiseSupported = await RectificationSdkProxy.CheckDenoiseSupported();
            EC.AppConfig.ConfigData.DenoiseEnabled = _denoiseSupported.Value ? 1 : -1;
            return _denoiseSupported.Value;
        }

        /// <summary>
        /// Determine whether update the camera instance after the property changed.
        /// </summary>
        public bool NeedUpdateCemraAfterPropertyChanged { get; set; } = true;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// PreferHighFrameRate starts from the saved configuration, while FluencyFirst always
        /// starts true and is not persisted.
        /// </summary>
        public CaptureParameters()
        {
            _preferHighFrameRate = EC.AppConfig.ConfigData.PreferHighFrameRate;
            _fluencyFirst = true;
        }

        public bool PreferHighFrameRate
        { 
            get { return _preferHighFrameRate; }
            set
            {
                // Changes are compared first, so assigning the current value neither writes the
                // configuration nor raises PropertyChanged.
                if (_preferHighFrameRate != value)
                {
                    _preferHighFrameRate = value;
                    EC.AppConfig.ConfigData.PreferHighFrameRate = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PreferHighFrameRate)));
                }
            }
        }

        /// <summary>
        /// true 为优先流畅
        /// false 则为优先清晰
        /// </summary>
        public bool FluencyFirst
        {
            get { return _fluencyFirst; }
            set
            {
                if (_fluencyFirst != value)
                {
                    _fluencyFirst = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FluencyFirst)));
                }
            }
        }

        /// <summary>
        /// This setter and the following ones raise PropertyChanged on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        public bool IsHighQualityEnabled
        {
            get
            {
                return _isHighQualityEnabled;
            }
            set
            {
                _isHighQualityEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsHighQualityEnabled)));
            }
        }

        public bool IsCameraFlipHDefault
        {
            get
            {
                return _isCameraFlipHDefault;
            }
            set
            {
                _isCameraFlipHDefault = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsCameraFlipHDefault)));
            }
        }

        public bool IsHighQualityEnable
        {
            get { return _isHighQualityEnable; }
            set
            {
                _isHighQualityEnable = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsHighQualityEnable)));
            }
        }

        /// <summary>
        /// Whether the previewed camera is a small F camera (CamSmall or CamUSB).
        /// </summary>
        public bool IsFCamera
        {
            get { return _isFCamera; }
            set
            {
                _isFCamera = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsFCamera)));
            }
        }

        private bool _isFCamera;

        /// <summary>
        /// Reads as true only when support is known and the saved switch is on. Writes are ignored
        /// while support is false or unknown; otherwise the value is saved to configuration and
        /// PropertyChanged is raised unconditionally.
        /// </summary>
        public bool DenoiseEnable {
            get { return DenoiseSupported && EC.AppConfig.ConfigData.DenoiseOpen; }
            set {
                if (!DenoiseSupported) {
                    return;
                }

                EC.AppConfig.ConfigData.DenoiseOpen = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DenoiseEnable)));
            }
        }
    }
}
