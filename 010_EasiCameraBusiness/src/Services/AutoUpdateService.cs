/*
 * Checks for a newer build of the app and starts the external updater to install it. Check resets
 * the cached state and asks the update web service for the newest version. When one exists,
 * CheckFromEasiUpdate compares the package the background update service has downloaded with the
 * expected size, then either reports download progress or runs Updater.exe in check mode to
 * confirm the package is ready. Progress goes out through the Checking event, and NewVersion,
 * HasUpdate and IsUpdateReady raise PropertyChanged for bindings. Update later uses the cached
 * _updateResponse to choose between a delta restart and a full install.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using Sytazo.IO;
using Sytazo.Net.Http;
using Sytazo.Net.WebServices;
using Sytazo.Windows.Localization;
using Sytazo.Windows.Notifications;
using Sytazo.EasiUI.Controls;
using EasiCamera.Util;
using Microsoft.Win32;
using Log = Sytazo.IO.Log;

namespace EasiCamera.Business.Services
{
    /// <summary>
    /// 自动更新服务
    /// </summary>
    public class AutoUpdateService : IAutoUpdateService, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Re-entry guards: a Check or CheckFromEasiUpdate call made while one is already running
        /// returns at once. Each flag is cleared at the end of its own method, after its catch
        /// block.
        /// </summary>
        private bool _isChecking;
        private bool _isCheckingFromEasiUpdate;

        /// <summary>
        /// File name of the external updater, searched for under the registry VersionPath folder
        /// and then in the parent of the app folder.
        /// </summary>
        private const string UpdaterName = "Updater.exe";
        /// <summary>
        /// Windows service name that IsEasiUpdateRunning looks for among the installed services.
        /// </summary>
        private const string UpdateService = "EasiUpdate";
        /// <summary>
        /// Registry folder under SOFTWARE (or WOW6432Node) that holds the per-product key read by
        /// TryToGetUpdaterFromRegister.
        /// </summary>
        private const string RegisterPosition = "Velsatec";
        /// <summary>
        /// Value name under the product key whose data is the folder containing the updater.
        /// </summary>
        private const string VersionPathKey = "VersionPath";
        /// <summary>
        /// Maps the lower-cased current UI culture name to the -lang value passed to the updater.
        /// </summary>
        private Dictionary<string, string> _languageMapDic;
        private const string EasiUpdateRegisterPosition = "Velsatec";

        private bool _hasUpdate;
        private bool _isUpdateReady;
        private Version _newVersion = new Version();
        /// <summary>
        /// Last response from the update web service. Check replaces it on each run, and Update and
        /// GetUpdatePackage read it afterwards to choose delta or full packages and to get the
        /// expected size.
        /// </summary>
        private UpdateResponse _updateResponse = new UpdateResponse();

        #endregion Fields

        #region Constructors

        public AutoUpdateService()
        {
            // Keys are matched against Lang.Current.Name.ToLower(), so zh-CHS becomes zh-chs and
            // is sent as zh_chs.
            _languageMapDic = new Dictionary<string, string>
            {
                {"en", "en"},
                {"zh-chs", "zh_chs"}
            };
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// 更新检查时触发
        /// </summary>
        public event EventHandler<CheckingEventArgs> Checking;
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Properties

        /// <summary>
        /// 获取最新版本
        /// </summary>
        public Version NewVersion
        {
            get => _newVersion;
            set
            {
                // Version's == compares by value, so assigning an equal version raises nothing.
                if (_newVersion == value)
                    return;
                _newVersion = value;
                // A default Version is 0.0 and is treated as "no update": assigning 2.1.0 sets
                // HasUpdate true, and assigning new Version() clears it again.
                HasUpdate = NewVersion != new Version();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NewVersion)));
            }
        }

        /// <summary>
        /// 获取是否存在更新
        /// </summary>
        public bool HasUpdate
        {
            get => _hasUpdate;
            private set
            {
                if (_hasUpdate == value)
                    return;
                _hasUpdate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasUpdate)));
            }
        }

        /// <summary>
        /// 获取集否存在可以更新的文件
        /// </summary>
        public bool IsUpdateReady
        {
            get => _isUpdateReady;
            private set
            {
                if (_isUpdateReady == value)
                    return;
                _isUpdateReady = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsUpdateReady)));
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// 检测更新
        /// </summary>
        public bool Check()
        {
            return Check(true);
        }

        /// <summary>
        /// Runs synchronously and returns true only when CheckViaUpdater confirmed a ready package
        /// during this run. A call made while another check is in progress returns false without
        /// raising Checking.
        /// </summary>
        public bool Check(bool isAuto)
        {
            if (_isChecking)
                return false;
            _isChecking = true;
            // 重置更新检查状态
            _updateResponse = new UpdateResponse();
            HasUpdate = false;
            IsUpdateReady = false;
            // Clears any version left from the previous run, so a failed check does not leave an
            // old HasUpdate behind.
            NewVersion = new Version();

            OnChecking(CheckingProgress.IsChecking);
            try
            {
                var service = new WebService();
                // Blocks the calling thread on .Result until the web request finishes. A failure
                // here surfaces as an exception and is handled by the catch below.
                _updateResponse = service.GetAsync<UpdateResponse>(new UpdateRequest()).Result;
                // A BadGateway status or an unsuccessful response is reported to Checking as
                // BadNetwrok, and no version is stored.
                if (_updateResponse.StatusCode == System.Net.HttpStatusCode.BadGateway || !_updateResponse.Success)
                {
                    Log.Info("Can not get update response from Myou!!");
                    OnChecking(CheckingProgress.BadNetwrok);
                }

                else if (_updateResponse.NewVersion == null || _updateResponse.NewVersion == new Version())
                    OnChecking(CheckingProgress.IsNewest);
                else
                {
                    // Storing the version sets HasUpdate true before UpdateChecked is raised. The
                    // local download is then inspected to see whether it is ready to install.
                    NewVersion = _updateResponse.NewVersion;
                    OnChecking(CheckingProgress.UpdateChecked);
                    CheckFromEasiUpdate(isAuto);
                }
            }
            catch (Exception e)
            {
                Log.Warn("Check update error.", e);
                OnChecking(CheckingProgress.BadNetwrok);
                EC.MyouService.PostException(e, "AutoUpdate");
            }
            _isChecking = false;
            // IsUpdateReady was reset at the start, so true here can only come from
            // CheckViaUpdater during this same run.
            return IsUpdateReady;
        }

        /// <summary>
        /// Starts the updater with the restart task and the userstart type for a delta package. A
        /// missing updater or a failed start shows the failure dialog instead.
        /// </summary>
        private void DeltaUpdate()
        {
            try
            {
                var updater = TryToGetUpdater();
                if (string.IsNullOrEmpty(updater))
                {
                    ShowErrorTips();
                    return;
                }
                new Process
                {
                    StartInfo =
                    {
                        Arguments = BuildUpdaterArguments("restart", false),
                        WorkingDirectory = Path.GetDirectoryName(updater),
                        FileName = updater,
                        RedirectStandardOutput = true,
                        UseShellExecute = false,
                    }
                }.Start();
            }
            catch (Exception e)
            {
                ShowErrorTips();
                EC.MyouService.PostException(e, "AutoUpdate");
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update()
        {
            // Depends on the response cached by the last Check: IsDalta selects the restart task,
            // and otherwise the full install task runs.
            if (_updateResponse == null)
            {
                ShowErrorTips();
                return;
            }
            if (_updateResponse.IsDalta)
            {
                DeltaUpdate();
                return;
            }
            InstallUpdate();
        }

        /// <summary>
        /// Launches the updater with the update task and starts reading its redirected output
        /// asynchronously. This method does not wait for the updater to finish.
        /// </summary>
        private void InstallUpdate()
        {
            try
            {
                string updater = TryToGetUpdater();
                if (string.IsNullOrEmpty(updater))
                {
                    ShowErrorTips();
                    return;
                }

                var process = new Process
                {
                    StartInfo =
                    {
                        Arguments = BuildUpdaterArguments("update", false),
                        WorkingDirectory = Path.GetDirectoryName(updater),
                        FileName = updater,
                        RedirectStandardOutput = true,
                        UseShellExecute = false,
                    }
                };
                process.Start();
                process.BeginOutputReadLine();
            }
            catch (Exception e)
            {
                ShowErrorTips();
                EC.MyouService.PostException(e, "AutoUpdate");
            }
        }

        public void Stop()
        {
        }

        /// <summary>
        /// Decides whether the downloaded package is complete, but only while the update service is
        /// running. A package whose size equals FileSize, an unknown FileSize of 0, or no package
        /// file yet all go on to CheckViaUpdater. A package of any other size is reported as
        /// UpdateChecked with a percentage, and a stopped or missing service is reported as
        /// BadNetwrok.
        /// </summary>
        public void CheckFromEasiUpdate(bool isAuto = true)
        {
            if (_isCheckingFromEasiUpdate)
                return;
            _isCheckingFromEasiUpdate = true;
            try
            {
                if (IsEasiUpdateRunning())
                {
                    var zipFilePath = GetUpdatePackage();
                    if (!string.IsNullOrEmpty(zipFilePath) && File.Exists(zipFilePath))
                    {
                        if (_updateResponse == null || _updateResponse.FileSize == 0)
                        {
                            // before available
                            CheckViaUpdater(isAuto);
                        }
                        else
                        {
                            var info = new FileInfo(zipFilePath);
                            if (info.Length == _updateResponse.FileSize)
                            {
                                // availabel
                                CheckViaUpdater(isAuto);
                            }
                            else
                            {
                                // Float division avoids integer truncation to 0: 3,000,000 of
                                // 6,000,000 bytes gives 0.5 × 100 = 50. The cast drops any
                                // fraction, so 49.9 becomes 49.
                                var percent = (int)((float)info.Length / _updateResponse.FileSize * 100);
                                OnChecking(CheckingProgress.UpdateChecked, percent);
                            }
                        }
                    }
                    else
                    {
                        // still downloading or failed to downlaod
                        CheckViaUpdater(isAuto);
                    }
                }
                else
                {
                    Log.Info("No EasiUpdate Running!");
                    OnChecking(CheckingProgress.BadNetwrok);
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                OnChecking(CheckingProgress.BadNetwrok);
                EC.MyouService.PostException(e, "AutoUpdate");
            }
            _isCheckingFromEasiUpdate = false;
        }

        /// <summary>
        /// Runs the updater with the check task and waits for it to exit. Every stdout line that
        /// parses as a Version overwrites theVersion, so the last parsable line wins. A non-zero
        /// version marks the update as ready; when none is printed, no Checking event is raised
        /// here.
        /// </summary>
        private void CheckViaUpdater(bool isAuto = true)
        {
            //  check via update if found send events && return
            string updater = TryToGetUpdater();
            if (!string.IsNullOrEmpty(updater))
            {
                var process = new Process()
                {
                    StartInfo =
                    {
                        Arguments = BuildUpdaterArguments("check", isAuto),
                        WorkingDirectory = Path.GetDirectoryName(updater),
                        FileName = updater,
                        RedirectStandardOutput = true,
                        UseShellExecute = false
                    }
                };
                Version theVersion = null;
                // Runs as output lines arrive. The null Data that marks end of stream fails
                // TryParse and is ignored.
                process.OutputDataReceived += (sender, e) =>
                {
                    if (Version.TryParse(e.Data, out Version v))
                    {
                        theVersion = v;
                    }
                };
                process.Start();
                process.BeginOutputReadLine();
                // Blocks until the updater exits, so IsUpdateReady is settled before Check
                // returns.
                process.WaitForExit();
                if (theVersion != null && theVersion != new Version())
                {
                    IsUpdateReady = true;
                    OnChecking(CheckingProgress.UpdateReady);
                    return;
                }
            }
            else
            {
                Log.Info("No Update.exe!");
                OnChecking(CheckingProgress.BadNetwrok);
            }
        }

        /// <summary>
        /// Checking事件触发
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="downloadPercent"></param>
        private void OnChecking(CheckingProgress progress, int downloadPercent = 0)
        {
            Checking?.Invoke(this, new CheckingEventArgs(progress, downloadPercent));
        }

        /// <summary>
        /// 获取下载文件路径
        /// </summary>
        /// <returns></returns>
        private string GetUpdatePackage()
        {
            try
            {
                // Tries the native registry view first, then the WOW6432Node view used for 32-bit
                // entries on 64-bit Windows.
                string keyValue = $@"SOFTWARE\Velsatec\EasiUpdate";
                var easiRegister = Registry.LocalMachine.OpenSubKey(keyValue, false);
                if (easiRegister == null)
                {
                    keyValue = $@"SOFTWARE\WOW6432Node\Velsatec\EasiUpdate";
                    easiRegister = Registry.LocalMachine.OpenSubKey(keyValue, false);
                }
                if (easiRegister == null)
                    return string.Empty;
                // Builds the cache folder from the registry path value plus a fixed subpath and
                // the app key. A missing path value throws on ToString, lands in the catch, and
                // yields an empty string.
                string cachePath = easiRegister.GetValue("path").ToString() + @"\easiupdate\NginxDownload\" + MYouConfig.IwbAppKey;
                string packageName;
                // Delta packages are named from the current version (from MYouConfig.GetVersion())
                // to the new one, e.g. 1.2.0-1.3.0.zip. Full packages carry only the new version,
                // e.g. 1.3.0.exe.
                if ((_updateResponse != null) && _updateResponse.IsDalta)
                    packageName = $@"{MYouConfig.GetVersion()}-{NewVersion}.zip";
                else
                    packageName = $@"{NewVersion}.exe";
                return Path.Combine(cachePath, packageName);
            }
            catch (Exception e)
            {
                EC.MyouService.PostException(e, "AutoUpdate");
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the updater command line. For example, task check with isAuto true and English UI
        /// gives -task check -type autostart -lang en, followed by -key with the app key and
        /// -version with the current version. The lower-cased culture name must be a key of
        /// _languageMapDic, or the indexer throws KeyNotFoundException.
        /// </summary>
        private string BuildUpdaterArguments(string task, bool isAuto)
        {
            string type = isAuto ? "autostart" : "userstart";
            return $"-task {task} -type {type} -lang {_languageMapDic[Lang.Current.Name.ToLower()]} -key {MYouConfig.IwbAppKey} -version {MYouConfig.GetVersion()}";
        }

        /// <summary>
        /// 查询更新工具
        /// </summary>
        /// <returns>更新程序路径</returns>
        private string TryToGetUpdater()
        {
            // Try to get registe info
            string path = TryToGetUpdaterFromRegister();
            // The registry location wins when its file exists. Otherwise the folder two
            // GetDirectoryName steps above the application base is tried.
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                return path;
            }

            // Try to get path info by BaseDirectory
            string basePath =
                Path.GetDirectoryName(Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ApplicationBase));
            // For an application base of C:\A\B\, the first GetDirectoryName call gives C:\A\B and
            // the second gives C:\A, the parent of the app folder.
            if (!string.IsNullOrEmpty(basePath))
            {
                path = Path.Combine(basePath, UpdaterName);
                if (File.Exists(path))
                {
                    return path;
                }
            }
            // Callers treat the empty result as a missing updater and either show the failure
            // dialog or report BadNetwrok.
            Log.Warn("Updater missing.");
            return string.Empty;
        }

        /// <summary>
        /// Returns VersionPath joined with Updater.exe from the key named after
        /// EC.Info.ProductName. It returns empty when the key is absent or reading it throws;
        /// whether the file exists is checked by the caller.
        /// </summary>
        private string TryToGetUpdaterFromRegister()
        {
            try
            {
                // Try to get registe info
                string keyValue = $@"SOFTWARE\{RegisterPosition}\{EC.Info.ProductName}";

                var register = Registry.LocalMachine.OpenSubKey(keyValue, false);
                if (register == null)
                {
                    keyValue = $@"SOFTWARE\WOW6432Node\{RegisterPosition}\{EC.Info.ProductName}";
                    register = Registry.LocalMachine.OpenSubKey(keyValue, false);
                }
                if (register == null)
                    return string.Empty;
                return Path.Combine(register.GetValue(VersionPathKey).ToString(), UpdaterName);
            }
            catch (Exception e)
            {
                Log.Warn("Error occurs in TryToGetUpdaterFromRegister", e);
                return string.Empty;
            }
        }

        /// <summary>
        /// EasiUpdate是否正在运行
        /// </summary>
        /// <returns>正在运行则返回true，否则为false</returns>
        private bool IsEasiUpdateRunning()
        {
            try
            {
                // Looks up the service by exact, case-sensitive name. Any failure while
                // enumerating services counts as not running.
                var service = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == UpdateService);
                return (service != null) && (service.Status == ServiceControllerStatus.Running);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Marshals the failure dialog onto the UI thread so it can be requested from any thread,
        /// with the main window as owner.
        /// </summary>
        private void ShowErrorTips()
        {
            Application.Current.Dispatcher.Invoke(async () => await EC.Notification.ShowAsync(
                new MessageDialog(Lang.Get("Lang.Update.UpdateFail"), Lang.Get("Lang.NoticeTitle"))
                {
                    OwnerWindow = Application.Current.MainWindow
                }));
        }

        #endregion Methods
    }

    #region UpdateRequest

    /// <summary>
    /// Request to the update web service: the attribute supplies the empty route and GET, and
    /// MYouConfig.UpdateUrl supplies the full address.
    /// </summary>
    [DataContract]
    [Request("", RequestMethods.GET)]
    public class UpdateRequest : JsonRequest
    {
        #region Constructors

        public UpdateRequest()
        {
            Url = MYouConfig.UpdateUrl;
        }

        #endregion Constructors
    }

    /// <summary>
    /// JSON reply from the update web service, with DataMember names mapping its keys. Check treats
    /// a null or 0.0 NewVersion as up to date, CheckFromEasiUpdate treats FileSize 0 as unknown,
    /// and Update uses IsDalta to choose delta over full install.
    /// </summary>
    [DataContract]
    public class UpdateResponse : JsonResponse
    {
        /// <summary>
        /// 获取或设置UpdateResponse是否存在
        /// </summary>
        [DataMember(Name = "hasUpdate")]
        public string HasUpdate { get; set; }

        /// <summary>
        /// 获取或设置最新版本
        /// </summary>
        [DataMember(Name = "targetVersionCode")]
        public Version NewVersion { get; set; }

        /// <summary>
        /// 获取或设置更新描述
        /// </summary>
        [DataMember(Name = "updateDesc")]
        public string Description { get; set; }

        /// <summary>
        /// 获取或设置文件大小
        /// </summary>
        [DataMember(Name = "fileSize")]
        public long FileSize { get; set; }

        /// <summary>
        /// 获取或设置是否增量更新
        /// </summary>
        [DataMember(Name = "delta")]
        public bool IsDalta { get; set; }

        /// <summary>
        /// 获取或设置是否强制更新
        /// </summary>
        [DataMember(Name = "isForceUpdate")]
        public bool IsForceUpdate { get; set; }
    }

    #endregion UpdateRequest
}
