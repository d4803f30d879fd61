/*
 * Keeps a UI-bound view of FTP upload progress, with per-address entries plus task, finished and
 * failed counts. The constructor subscribes to the FtpService events and runs every change through
 * Dispatcher.Invoke, so the collection and the counters change on the UI thread. When a new upload
 * round begins, the state switches to Uploading and everything is cleared. Visibility follows
 * whether the device list holds any wireless cameras.
 */
using System.Linq;

namespace EasiCamera.Model_
{
    public class FtpUploadViewModel : Sytazo.EasiUI.Controls.Explorer.NotificationObject
    {
        private int _failedCount;
        private int _taskCount;
        private int _finishedCount;
        private UploadState _uploadState;
        private bool _isVisible;

        public FtpUploadViewModel()
        {
            // Starts from the service's current state, because the event below reports only later
            // changes.
            this.UploadState = EC.FtpService.UploadState;
            EC.FtpService.UploadStateChanged += (sender, state) =>
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.UploadState = state;
                    // Entering Uploading resets the counters and the list, so each round starts
                    // from zero.
                    if (this.UploadState == EasiCamera.UploadState.Uploading)
                    {
                        this.Refresh();
                    }
                }));
            };
            EC.FtpService.ResultsChanged += (sender, results) =>
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    // Results are matched to entries by IP, and results for unknown IPs are
                    // ignored. For example, one success and one failure raise FinishedCount by 2
                    // and FailedCount by 1.
                    foreach (var pair in results)
                    {
                        var uploadInfo = this.FtpUploadInfos.FirstOrDefault(info => info.Ip == pair.Key);
                        if (uploadInfo != null)
                        {
                            this.FinishedCount++;
                            if (pair.Value == FtpResult.Success)
                            {
                                uploadInfo.UploadState = EasiCamera.UploadState.UploadSuccess;
                            }
                            else
                            {
                                this.FailedCount++;
                                uploadInfo.UploadState = EasiCamera.UploadState.UploadFailed;
                                uploadInfo.ErrorTip = this.GetErrorTipByResult(pair.Value);
                            }
                        }
                    }
                }));
            };
            EC.FtpService.UploadTaskAdded += (sender, info) =>
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.FtpUploadInfos.Add(info);
                    this.TaskCount++;
                }));
            };
            EC.FtpService.UploadTaskRemoved += (sender, ip) =>
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    // Only the first entry with this IP is removed. TaskCount drops only when an
                    // entry was found.
                    var uploadInfo = this.FtpUploadInfos.FirstOrDefault(info => info.Ip == ip);
                    if (uploadInfo != null)
                    {
                        this.FtpUploadInfos.Remove(uploadInfo);
                        this.TaskCount--;
                    }
                }));
            };
            EC.CameraApi.DeviceViewModel.WirelessCameras.CollectionChanged += (sender, args) =>
            {
                // IsVisible is recalculated only when the collection changes, so it stays false
                // until the first change.
                this.IsVisible = EC.CameraApi.DeviceViewModel.WirelessCameras.Any();
            };
        }

        public System.Collections.ObjectModel.ObservableCollection<FtpUploadInfo> FtpUploadInfos { get; } = new System.Collections.ObjectModel.ObservableCollection<FtpUploadInfo>();

        public UploadState UploadState
        {
            get
            {
                return this._uploadState;
            }
            set
            {
                // The string is passed to SetValue as the property name; keep it the same as the
                // property when renaming.
                this.SetValue(ref this._uploadState, value, "UploadState");
            }
        }

        public int TaskCount
        {
            get
            {
                return this._taskCount;
            }
            set
            {
                this.SetValue(ref this._taskCount, value, "TaskCount");
            }
        }

        public int FinishedCount
        {
            get
            {
                return this._finishedCount;
            }
            set
            {
                this.SetValue(ref this._finishedCount, value, "FinishedCount");
            }
        }

        public int FailedCount
        {
            get
            {
                return this._failedCount;
            }
            set
            {
                this.SetValue(ref this._failedCount, value, "FailedCount");
            }
        }

        public bool IsVisible
        {
            get
            {
                return this._isVisible;
            }
            set
            {
                this.SetValue(ref this._isVisible, value, "IsVisible");
            }
        }

        /// <summary>
        /// Sets all three counters to zero and empties the collection, so the view matches a new
        /// round.
        /// </summary>
        private void Refresh()
        {
            this.TaskCount = 0;
            this.FinishedCount = 0;
            this.FailedCount = 0;
            this.FtpUploadInfos.Clear();
        }

        /// <summary>
        /// Builds the localization key from the enum name of the result, such as
        /// Lang.FtpUpload.{result}.
        /// </summary>
        private string GetErrorTipByResult(FtpResult result)
        {
            return Sytazo.Windows.Localization.Lang.Get(string.Format("Lang.FtpUpload.{0}", result));
        }
    }
}
