/*
 * Loads camera app settings from an XML file through an auto-saving Configurator, keeps them in
 * fields, and writes selected changes back through property setters. On first run the file is
 * created and seeded with defaults. After that, each value is read with its own fallback, and a
 * probe write of the rotation value then tests the file. If that write throws, the file is rebuilt
 * with defaults. Readers get the cached fields. Most setters compare against the cached value and
 * call the configurator only when it differs, while the denoise, policy and frame-rate setters
 * write every time.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using Sytazo.Configuration;
using Sytazo.IO;
using Sytazo.Mathematics;

namespace EasiCamera
{
    public class AppConfigData
    {
        /// <summary>
        /// The settings live in EasiCamera.xml inside EC.Path.ConfigurationFolder, and the path is
        /// fixed once when the type is first used.
        /// </summary>
        private static readonly string ConfigFilePath = Path.Combine(EC.Path.ConfigurationFolder, "EasiCamera.xml");
        private string _lastCamera;
        private string _customMainCamera;
        private double _lastCamRotation;
        private bool _isShowTodayImagesOnly;
        private bool _makeFreezeAsStopForNoneVelsatec03Cam;
        private int _camFreezeIntervalInMillisecond;
        private CamResolution _finalResolution;
        private bool _enableLogMediaFailMsg;
        private int _powerlineFrequency;
        /// <summary>
        /// The true initializers here and on _denoiseOpen only matter if loading stops before these
        /// fields are read; a normal load replaces them.
        /// </summary>
        private bool _disableMjpegAsDefault = true;
        private bool _enableForceMjpegDefault = true;
        private bool _isShowBlackboardCamera;
        private bool _isReportCaptureImageDebug;
        private string _cstoreAppAppId;
        private bool _withoutMac;
        private bool _useTcp;
        private string _decodeMode;
        private bool _showAllResolutions;
        private Configurator _configurator;
        private int _denoiseEnabled;
        private bool _denoiseOpen = true;
        private string _policyId;
        private bool _preferHighFrameRate;
        private string _eduHost;
        private string _idHost;
        private string _accountHost;
        private string _cstoreHost;

        /// <summary>
        /// Any exception thrown while loading is logged and not rethrown, so construction does not
        /// fail on a load error. Fields not reached keep their declared initial values, and
        /// _configurator may stay null.
        /// </summary>
        public AppConfigData()
        {
            try
            {
                InitialConfigData();
            }
            catch (Exception e)
            {
                Log.Error("InitialConfigData Failed!", e);
            }
        }

        /// <summary>
        /// Chooses between opening the existing file and seeding a new one, then copies each stored
        /// key into its field; properties read those fields, never the file.
        /// </summary>
        private void InitialConfigData()
        {
            Log.Info($"+++++++Config file path is {ConfigFilePath}, and is exist?{File.Exists(ConfigFilePath)}");

            // Both branches produce a configurator for the same path with IsAutoSave on, but only
            // SetDefaultConfig also writes the default keys before returning.
            _configurator = File.Exists(ConfigFilePath)
                ? (new Configurator(
                    ConfigFilePath, null, true)
                { IsAutoSave = true })
                : SetDefaultConfig();

            if (_configurator != null)
            {
                // LastCamera, CstoreAppId, IsShowBlackboardCamera, CustomMainCamera,
                // DenoiseEnabled, DenoiseOpen, IsReportCaptureImageDebug and the four host keys
                // are not seeded by SetDefaultConfig. On a new file their values come only from
                // the fallbacks passed here.
                _lastCamera = _configurator.Get("LastCamera", "");
                // OldCamera keeps the camera name read at startup; the LastCamera setter does not
                // touch it, so it holds this value unless assigned directly.
                OldCamera = _lastCamera;
                _lastCamRotation = _configurator.GetDouble("LastestCamRotation", 0);
                _isShowTodayImagesOnly = _configurator.GetBoolean("IsShowTodayImagesOnly", true);
                _enableLogMediaFailMsg = _configurator.GetBoolean("EnableLogMediaFailMsg", false);
                _makeFreezeAsStopForNoneVelsatec03Cam = _configurator.GetBoolean("MakeFreezeAsStopForNoneVelsatec03Cam", true);
                _powerlineFrequency = _configurator.GetInt32("PowerlineFrequency", 50);
                // The default freeze interval is 10 * 1000 = 10000 ms, i.e. 10 seconds.
                _camFreezeIntervalInMillisecond = _configurator.GetInt32("CamFreezeIntervalInMillisecond", 10 * 1000);
                _cstoreAppAppId = _configurator.GetString("CstoreAppId", "YOUR_CSTORE_APP_ID");
                _disableMjpegAsDefault = _configurator.GetBoolean("DisableMjpegAsDefault", false);
                _enableForceMjpegDefault = _configurator.GetBoolean("EnableForceMjpegDefault", true);
                // The force flag overrides the stored disable flag: the result is true only when
                // EnableForceMjpegDefault is false and DisableMjpegAsDefault is true. For example,
                // force true with disable true gives false, and force false with disable true
                // gives true. With both defaults the result is false.
                _disableMjpegAsDefault = !_enableForceMjpegDefault && _disableMjpegAsDefault;
                IsCopyDetectFailImage = _configurator.GetBoolean("IsCopyDetectFailImage", false);
                // The value is a format string with placeholders {0}, {1} and {2}, and
                // SetDefaultConfig writes the same text; it is exposed unchanged.
                FeedBackUrl = _configurator.GetString("FeedBackUrl",
                    "http://service.example/m/feedback?an={0}&amp;id=7&amp;v={1}&amp;hp=0&amp;d={2}");
                _isShowBlackboardCamera = _configurator.GetBoolean("IsShowBlackboardCamera", false);
                // The resolution is stored as WPF Size text in invariant culture, e.g.
                // "1920,1080". The fallback new Size() is 0 by 0, so a missing key yields a 0x0
                // resolution. Malformed text makes Size.Parse throw, which ends loading and is
                // logged by the constructor.
                Size config = Size.Parse(_configurator.GetString("FinalResolution", new Size().ToString(CultureInfo.InvariantCulture)));
                // Width and height are cast from double to uint, so fractions are dropped, e.g.
                // 1280.6 becomes 1280.
                _finalResolution = new CamResolution() { Width = (uint)config.Width, Height = (uint)config.Height };
                Log.Info($"Read config parameter. Last Camera:{_lastCamera}, FinalResolution:{_finalResolution}");
                _withoutMac = _configurator.GetBoolean("WithoutMac", true);
                _showAllResolutions = _configurator.GetBoolean("ShowAllResolutions", false);
                _useTcp = _configurator.GetBoolean("UseTcp", false);
                // DecodeMode is kept as the raw string with default "0"; nothing parses it here.
                _decodeMode = _configurator.GetString("DecodeMode", "0");
                _customMainCamera = _configurator.GetString("CustomMainCamera", "");
                _denoiseEnabled = _configurator.GetInt32("DenoiseEnabled", 0);
                _denoiseOpen = _configurator.GetBoolean("DenoiseOpen", true);
                _policyId = _configurator.GetString("PolicyId", "");
                _preferHighFrameRate = _configurator.GetBoolean("PreferHighFrameRate", true);
                _isReportCaptureImageDebug = _configurator.GetBoolean("IsReportCaptureImageDebug", false);
                _eduHost = _configurator.GetString("EduHost", "https://edu.example");
                _idHost = _configurator.GetString("IdHost", "https://id.example");
                _accountHost = _configurator.GetString("AccountHost", "https://account.example");
                _cstoreHost = _configurator.GetString("CstoreHost", "https://cstore.example");
            }
            // Probe write that also runs for a freshly created file. It writes back the loaded
            // rotation, so the stored value and _lastCamRotation stay the same.
            FixPossibleConfigFileCorruption();
        }

        /// <summary>
        /// Creates the configurator for ConfigFilePath and seeds the defaults that
        /// InitialConfigData then reads back. It runs both when the file is missing and after a
        /// file whose probe write failed has been deleted. A seeded key takes precedence over the
        /// fallback passed to the getter, so the two sets of defaults are kept equal.
        /// </summary>
        private Configurator SetDefaultConfig()
        {
            var configurator = new Configurator(
                ConfigFilePath, null, true)
            {
                IsAutoSave = true
            };

            configurator.SetDouble("LastestCamRotation", 0);
            configurator.SetBoolean("IsShowTodayImagesOnly", true);
            // Uses the same invariant "W,H" text form that InitialConfigData parses, here "0,0".
            configurator.SetString("FinalResolution", new Size().ToString(CultureInfo.InvariantCulture));
            configurator.SetBoolean("EnableLogMediaFailMsg", false);
            configurator.SetBoolean("MakeFreezeAsStopForNoneVelsatec03Cam", true);
            configurator.SetInt32("PowerlineFrequency", 50);
            configurator.SetBoolean("DisableMjpegAsDefault", false);
            configurator.SetBoolean("EnableForceMjpegDefault", true);
            configurator.SetBoolean("IsCopyDetectFailImage", false);
            configurator.SetInt32("CamFreezeIntervalInMillisecond", 10 * 1000);
            configurator.SetString("FeedBackUrl", "http://service.example/m/feedback?an={0}&amp;id=7&amp;v={1}&amp;hp=0&amp;d={2}");
            configurator.SetBoolean("WithoutMac", true);
            configurator.SetBoolean("ShowAllResolutions", false);
            configurator.SetBoolean("UseTcp", false);
            configurator.SetString("DecodeMode", "0");
            configurator.SetString("PolicyId", "");
            configurator.SetBoolean("PreferHighFrameRate", true);
            return configurator;
        }

        public string FeedBackUrl { get; private set; }
        public bool IsShowBlackboardCamera => _isShowBlackboardCamera;
        public bool EnableForceMjpegDefault => _enableForceMjpegDefault;

        public CamResolution FinalResolution
        {
            get { return _finalResolution; }
            set
            {
                // Writes only when CamResolution.Equals reports a change, storing the "W,H"
                // invariant text read at startup, e.g. 1920 by 1080 as "1920,1080".
                if (_finalResolution.Equals(value) == false)
                {
                    _finalResolution = value;
                    _configurator.SetString("FinalResolution", new Size(value.Width, value.Height).ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        public string LastCamera
        {
            get { return _lastCamera; }
            set
            {
                // String != is ordinal and case-sensitive, so changing "Cam" to "cam" counts as a
                // change and is written.
                if (value != _lastCamera)
                {
                    _lastCamera = value;
                    _configurator.SetString("LastCamera", value);
                }
            }
        }

        public string CustomMainCamera
        {
            get { return _customMainCamera; }
            set
            {
                if (value != _customMainCamera)
                {
                    _customMainCamera = value;
                    _configurator.SetString("CustomMainCamera", value);
                }
            }
        }

        /// <summary>
        /// Set once from the stored last camera during loading; nothing here writes it to the file.
        /// </summary>
        public string OldCamera { get; set; }

        public double LastestCamRotation
        {
            get { return _lastCamRotation; }
            set
            {
                // Nearly.Equals with tolerance 0.00001 decides whether the rotation changed; only
                // then are the field and the file updated.
                if (Nearly.Equals(value, _lastCamRotation, 0.00001) == false)
                {
                    _lastCamRotation = value;
                    // The rotation is written as invariant-culture text, e.g. 90.5 as "90.5", so a
                    // comma-decimal system locale does not change the stored form; loading reads
                    // it back through GetDouble.
                    _configurator.SetString("LastestCamRotation", value.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        public bool IsShowTodayImagesOnly
        {
            get { return _isShowTodayImagesOnly; }
            set
            {
                if (_isShowTodayImagesOnly != value)
                {
                    _isShowTodayImagesOnly = value;
                    _configurator.SetBoolean("IsShowTodayImagesOnly", value);
                }
            }
        }

        public int CamFreezeIntervalInMillisecond => _camFreezeIntervalInMillisecond;
        public string CstoreAppId => _cstoreAppAppId;
        public bool EnableLogMediaFailMsg => _enableLogMediaFailMsg;
        public bool IsCopyDetectFailImage { get; private set; }
        public bool MakeFreezeAsStopForNoneVelsatec03Cam => _makeFreezeAsStopForNoneVelsatec03Cam;

        /// <summary>
        /// The setter is private, so from outside the class the frequency is read-only; its loaded
        /// default is 50.
        /// </summary>
        public int PowerlineFrequency
        {
            get { return _powerlineFrequency; }
            private set
            {
                if (_powerlineFrequency != value)
                {
                    _powerlineFrequency = value;
                    _configurator.SetInt32("PowerlineFrequency", value);
                }
            }
        }

        public bool DisableMjpegAsDefault => _disableMjpegAsDefault;

        public bool IsReportCaptureImageDebug => _isReportCaptureImageDebug;

        public bool WithoutMac => _withoutMac;
        public bool UseTcp => _useTcp;
        public string DecodeMode => _decodeMode;
        public bool ShowAllResolutions => _showAllResolutions;

        /// <summary>
        /// Unlike the setters above, this one and the next three write to the configurator on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public int DenoiseEnabled
        {
            get => _denoiseEnabled;
            set
            {
                _denoiseEnabled = value;
                _configurator.SetInt32("DenoiseEnabled", value);
            }
        }

        public bool DenoiseOpen
        {
            get => _denoiseOpen;
            set
            {
                _denoiseOpen = value;
                _configurator.SetBoolean("DenoiseOpen", value);
            }
        }

        public string PolicyId
        {
            get => _policyId;
            set
            {
                _policyId = value;
                _configurator.SetString("PolicyId", value);
            }
        }

        public bool PreferHighFrameRate
        {
            get => _preferHighFrameRate;
            set
            {
                _preferHighFrameRate = value;
                _configurator.SetBoolean("PreferHighFrameRate", value);
            }
        }

        /// <summary>
        /// When the field is still null, for instance after a failed load left it unread, each host
        /// property returns the same fallback used during loading.
        /// </summary>
        public string EduHost => _eduHost ?? "https://edu.example";
        public string IdHost => _idHost ?? "https://id.example";
        public string AccountHost => _accountHost ?? "https://account.example";
        public string CstoreHost => _cstoreHost ?? "https://cstore.example";

        /// <summary>
        /// Only logs the last camera, the final resolution as "W,H", and whether the camera API and
        /// its main preview camera are null. Changed values have already been handed to the
        /// configurator by the setters.
        /// </summary>
        public void Flush()
        {
            Log.Info(@"------Config setting finally saved. Last camera:" + LastCamera + @", final resolution:" +
               new Size(FinalResolution.Width, FinalResolution.Height).ToString(CultureInfo.InvariantCulture));
            Log.Info($"Camera api is null?{EC.CameraApi == null}, or Camera is null?{EC.CameraApi?.DeviceViewModel.MainPreViewElement.Camera == null}");
        }

        /// <summary>
        /// Runs at the end of loading. A failing write of the current rotation is taken as a
        /// corrupt file, which is deleted and replaced by a freshly seeded one. Fields read earlier
        /// are not reloaded from the new file.
        /// </summary>
        private void FixPossibleConfigFileCorruption()
        {
            try
            {
                _configurator.SetDouble("LastestCamRotation", _lastCamRotation);
            }
            catch (Exception)
            {
                Log.Error(@"ConfigFile Corruption,Recreate a new one!");
                // If Delete or SetDefaultConfig throws here, the exception leaves this catch block
                // and is logged by the constructor.
                if(File.Exists(ConfigFilePath)) File.Delete(ConfigFilePath);
                _configurator = (SetDefaultConfig());
            }
        }
    }
}
