/*
 * Tracks wireless cameras by IP and runs their downloads in rounds. A one-shot thread-pool timer
 * calls AddFtpTask for each known camera that has no entry in _tasks. Each task's continuation
 * records its FtpResult and removes its entry. The continuation that leaves _tasks empty sets the
 * round's state, rearms the timer after Period and starts the three-second reset. _currentCameras,
 * _tasks and _results are shared by the timer thread, the continuations and callers, so they are
 * concurrent dictionaries. StartUpload starts a round only when the state is NotStarting.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Sytazo.EasiCloud.Client;
using Sytazo.IO;
using EasiCamera.Control;

namespace EasiCamera.Business.Services
{
    /// <summary>
    /// Runs one FTP download task per camera IP; when all finish it reports the overall result,
    /// sets the state back to NotStarting after three seconds and polls again ten seconds later.
    /// </summary>
    public class FtpService : IFtpService
    {
        private UploadState _uploadState;
        private Timer _ftpTimer;
        private DispatcherTimer _resetTimer;
        /// <summary>
        /// Milliseconds between the end of one round and the next timer pass.
        /// </summary>
        private const int Period = 10000;
        #region Events

        /// <summary>
        /// 上传任务添加了，info是当前所有正在任务的列表
        /// </summary>
        public event EventHandler<FtpUploadInfo> UploadTaskAdded;

        /// <summary>
        /// 上传任务移除了，string为IP地址
        /// </summary>
        public event EventHandler<string> UploadTaskRemoved;

        /// <summary>
        /// 上传任务状态改变了，UploadState位当前上传状态
        /// </summary>
        public event EventHandler<UploadState> UploadStateChanged;
        
        /// <summary>
        /// 上传任务结果发生改变，Dictionary包含所有展台的下载结果，对外通知展台上传按钮的文本
        /// </summary>
        public event EventHandler<Dictionary<string, FtpResult>> ResultsChanged;

        #endregion

        /// <summary>
        /// 开始上传任务 (无线展台启动时调用，或者开启自动传输时调用)
        /// </summary>
        public void StartUpload()
        {
            if (UploadState != UploadState.NotStarting) return;
            // A due time of 0 with an infinite period runs the callback once right away; with no
            // known cameras it adds nothing and the state stays NotStarting.
            _ftpTimer.Change(0, -1);
        }

        /// <summary>
        /// 添加、开始一个上传任务
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="mac"></param>
        public void AddFtpTask(string ip, string mac)
        {
            if (UploadState != UploadState.Uploading)
            {
                UploadState = UploadState.Uploading;
            }
            // The token only stops the delegate if it has not started yet. It is not passed to the
            // download, so cancelling does not interrupt a running transfer.
            var cts = new CancellationTokenSource();
            // Captured by both lambdas; the continuation runs only after the task completes, so it
            // reads the value the download returned.
            FtpResult result = FtpResult.UnknownError;
            var task = Task.Run(async () =>
                {
                    result = await FtpHelper.HandleWirelessCameraFilesAsync(ip, mac, "root", "<ftp-password>");
                }, cts.Token);
            // 删除已存在的IP地址对应的项目
            if (!_tasks.TryAdd(ip, new ValueTuple<Task, CancellationTokenSource>(task, cts)))
            {
                // When the IP already has an entry, the old token is cancelled and the entry
                // replaced. The old task's continuation then no longer matches and records no
                // result.
                if (_tasks.TryGetValue(ip, out var old)) old.cts.Cancel();
                _tasks[ip] = new ValueTuple<Task, CancellationTokenSource>(task, cts);
            }

            // Faulted or cancelled tasks get no continuation, so their entry stays in _tasks until
            // it is replaced or RemoveFtpTask drops it.
            task.ContinueWith(t => ContinuationAction(ip, result, (t, cts)), TaskContinuationOptions.OnlyOnRanToCompletion);

            // TryAdd keeps the first MAC registered for an IP, and timer-started rounds use that
            // stored value.
            _currentCameras.TryAdd(ip, mac);
            UploadTaskAdded?.Invoke(this,
                new FtpUploadInfo
                {
                    Ip = ip,
                    CameraName = EC.CameraApi.DeviceViewModel.WirelessCameras.FirstOrDefault(c => c.Ip == ip)?.DisplayName,
                    UploadState = UploadState.Uploading
                });
        }

        /// <summary>
        /// 移除一个上传任务
        /// </summary>
        /// <param name="ip"></param>
        public void RemoveFtpTask(string ip)
        {
            // Removing the IP from _currentCameras stops the timer from re-adding it, and dropping
            // its result keeps it out of later round verdicts.
            if (_tasks.ContainsKey(ip))
            {
                _tasks[ip].Item2.Cancel();
                _tasks.TryRemove(ip, out _);
            }

            _currentCameras.TryRemove(ip, out _);
            _results.TryRemove(ip, out _);
            UploadTaskRemoved?.Invoke(this, ip);
        }

        /// <summary>
        /// 当前的传输状态
        /// </summary>
        public UploadState UploadState
        {
            get => _uploadState;
            set
            {
                // Only a real change raises UploadStateChanged through the setter.
                if (value != _uploadState)
                {
                    _uploadState = value;
                    OnUploadStateChanged();
                }
            }
        }

        private readonly ConcurrentDictionary<string, (Task task, CancellationTokenSource cts)> _tasks =
            new ConcurrentDictionary<string, (Task, CancellationTokenSource)>();

        private readonly ConcurrentDictionary<string, FtpResult> _results =
            new ConcurrentDictionary<string, FtpResult>();

        private readonly ConcurrentDictionary<string, string> _currentCameras =
            new ConcurrentDictionary<string, string>();

        public FtpService()
        {
            // Fires once at construction, when no cameras are known yet; after that only Change
            // calls rearm it.
            _ftpTimer = new Timer(state =>
            {
                foreach (var camera in _currentCameras)
                {
                    // 如果没在拷贝中，才添加任务
                    if (!_tasks.ContainsKey(camera.Key))
                    {
                        AddFtpTask(camera.Key, camera.Value);
                    }
                }
            }, null, 0, Timeout.Infinite);

            // The DispatcherTimer ticks on the dispatcher of the thread that constructs the
            // service.
            _resetTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(3)
            };
            _resetTimer.Tick += (sender, args) =>
            {
                UploadState = UploadState.NotStarting;
                _resetTimer.Stop();
            };
        }

        private void ContinuationAction(string ip, FtpResult result, (Task task, CancellationTokenSource cts) entry)
        {
            // Only the task still stored for its ip reports its result and clears its entry; a
            // replaced or removed task can still end the round.
            if (_tasks.TryGetValue(ip, out var stored) && stored.Equals(entry))
            {
                if (_results.ContainsKey(ip))
                {
                    _results[ip] = result;
                }
                else
                {
                    _results.TryAdd(ip, result);
                }
                // Listeners get a copy, so they cannot change _results.
                OnResultsChanged();
                ((ICollection<KeyValuePair<string, (Task task, CancellationTokenSource cts)>>)_tasks).Remove(
                    new KeyValuePair<string, (Task task, CancellationTokenSource cts)>(ip, entry));
            }
            if (!_tasks.Any())
            {
                // Any single non-Success result, including from earlier rounds kept in _results,
                // makes the whole round UploadFailed.
                UploadState = _results.All(pair => pair.Value == FtpResult.Success)
                    ? UploadState.UploadSuccess
                    : UploadState.UploadFailed;
                // Raises UploadStateChanged even when the state equals the previous round's, which
                // the setter alone would not do.
                OnUploadStateChanged();
                // The next pass comes in 10 s. The reset timer returns the state to NotStarting
                // after 3 s, so StartUpload can start a round sooner.
                _ftpTimer.Change(Period, Timeout.Infinite);
                _resetTimer.Stop();
                // Stopping before starting restarts the three-second interval from now.
                _resetTimer.Start();
            }
        }

        private void OnUploadStateChanged()
        {
            UploadStateChanged?.Invoke(this, UploadState);
        }

        private void OnResultsChanged()
        {
            ResultsChanged?.Invoke(this, new Dictionary<string, FtpResult>(_results));
        }
    }
}
