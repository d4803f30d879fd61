/*
 * Runs one attempt at paper detection and enhancement on a pool thread and reports progress
 * through the shared view model. StartWork loops once per detect interval: PaperDetectAction
 * snapshots the camera frame, finds the paper corners and compares their centre with the last
 * detected corners. Once a frame is static within DetectTolerance, EnhanceImageAction enhances the
 * snapshot for the requested types and, on success, publishes the results and sets FinishEnhance.
 * The first detection of a sheet is never static, so it starts a 10-second timer; if the timer
 * fires before FinishEnhance, RoutineTerminate sets SecondError and cancels the loop. CancelWork
 * stops the timer and cancels the same token.
 */
using EasiCamera.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;

namespace EasiCamera.Business
{
    class ImageEnhanceWorker:IDisposable
    {
        /// <summary>
        /// Shared by all workers; incremented once per constructed worker and used as the log tag.
        /// </summary>
        private static long _workerId = 0; // 工作号码
        /// <summary>
        /// The budget runs from the first moving detection, not from StartWork.
        /// </summary>
        internal const int WorkTimeInMs = 10000; //最大工作时间预算
        /// <summary>
        /// Largest centre distance in pixels between successive corner sets that still counts as
        /// static; the processor sets it from the service value.
        /// </summary>
        internal double DetectTolerance { get; set; } = 80;
        /// <summary>
        /// Maps each enhanced type to its output file; filled only on the enhance path and returned
        /// by StartWork.
        /// </summary>
        private readonly Dictionary<EnhanceType, string> _enhanceResults = new Dictionary<EnhanceType, string>();
        /// <summary>
        /// Corners from the last frame in which paper was found; a frame without paper leaves them
        /// unchanged, and enhancement passes them to ImageEnhance.
        /// </summary>
        private IList<Point> _lastDetectPoints;
        private readonly string _imageSavePath;
        private readonly string _enhancePaperImageSavePath;
        private readonly string _enhancePhotoImageSavePath;

        private readonly ImageDiscernViewModel _viewModel;
        private readonly System.Timers.Timer _workTimeMonitor;
        private readonly int _paperDetectInterval;
        private readonly EnhanceImageType _types;
        private readonly CancellationTokenSource _cancelToken;
        /// <summary>
        /// Set by a static frame and cleared by a frame without paper; a moving frame leaves it
        /// unchanged.
        /// </summary>
        private bool _isPaperDectectSuccess;

        internal ImageEnhanceWorker(int detectInterval, EnhanceImageType types)
        {
            _workerId++;
            Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "Initialize routine worker, id:" + _workerId);
            _types = types;
            _paperDetectInterval = detectInterval;
            // Created stopped and started only by TryStartWorkTimeMonitorTimer; Elapsed runs on a
            // pool thread alongside the loop.
            _workTimeMonitor = new System.Timers.Timer() { Interval = WorkTimeInMs };
            _workTimeMonitor.Elapsed += WorkTimeMonitor_Elapsed;
            _imageSavePath = Path.Combine(Path.GetTempPath(), "SnapImage.jpg");
            _enhancePaperImageSavePath = Path.Combine(Path.GetTempPath(), "EnhancePaperImage.jpg");
            _enhancePhotoImageSavePath = Path.Combine(Path.GetTempPath(), "EnhancePhotoImage.jpg");
            // Reads back the view model that ImageEnhanceService registered in the container.
            _viewModel = Sytazo.Composition.Container.Current.Get<ImageDiscernViewModel>();
            _cancelToken = new CancellationTokenSource();
        }

        private void WorkTimeMonitor_Elapsed(object sender, ElapsedEventArgs e)
        {
            RoutineTerminate();
        }

        internal async Task<Dictionary<EnhanceType, string>> StartWork()
        {
            Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "Start work routine");
            var routineTask = Task.Run(async () =>
            {
                // Leaves the loop on cancellation or when an enhancement pass returns true.
                while (!_cancelToken.IsCancellationRequested)
                {
                    // The delay comes before the cancellation check, so a cancel ends the loop at
                    // most one interval late.
                    await Task.Delay(_paperDetectInterval);
                    if (!_cancelToken.IsCancellationRequested)
                    {
                        PaperDetectAction();
                        // Enhancement runs only after a static frame and only if no cancel arrived
                        // during detection; a cancel at that point also breaks out, and the check
                        // below turns it into a cancellation. A false result keeps looping.
                        if (_isPaperDectectSuccess && (_cancelToken.IsCancellationRequested || EnhanceImageAction()))
                        {
                            break;
                        }
                    }
                }
                // Throwing here makes the task Canceled, which the processor reads as no rescan.
                if(_cancelToken.IsCancellationRequested)
                    _cancelToken.Token.ThrowIfCancellationRequested();// 当取消此任务运行时，抛出异常
                return _enhanceResults;
            }, _cancelToken.Token);
            await routineTask; // 当取消并发送异常时捕获。若需要运行返回值，那么无法使用await取回，有异常会抛出，因此需要再调用一次routineTask.Result
            // The task has completed by now, so Result returns at once.
            return routineTask.Result;
        }

        internal void CancelWork()
        {
            Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "Cancel work routine.");
            // Stopping the timer keeps a replaced worker from raising the timeout later.
            _workTimeMonitor.Stop();
            _cancelToken.Cancel();
        }

        #region IDisposable
        public void Dispose()
        {
            // 释放所有托管和非托管的资源
            Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "Dispose unmanaged resources in worker:" + _workerId + ".");
            // Releases the timer and the token source that the loop and CancelWork use.
            _workTimeMonitor.Dispose();
            _cancelToken.Dispose();
        }
        #endregion

        private void PaperDetectAction()
        {
            // 包括：拍照->二值化检测->追踪检测
            Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "Paper detect: current status is " + _viewModel.CurrentStatus + " when begin");
            try
            {
                // Each frame overwrites the same temp file, so the image enhanced later is the
                // frame that was judged static.
                TakePhoto();
                var detectPoints =ImageEnhanceHelper.PaperDetect(_imageSavePath);
                // A null result means no paper was found in this frame.
                if (detectPoints != null)
                {
                    bool isStatic = IsStaticToLastFrame(detectPoints, _lastDetectPoints);
                    Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "PaperDetect : Is static status?" + isStatic);
                    if (isStatic)
                    {
                        _isPaperDectectSuccess = true;
                    }
                    else//初步检测到，正在追踪文档，将启动计时器定加强图像定时开启计算
                    {
                        Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "Paper detect stage is Tracking");
                        // Only the first moving frame starts the timer; later calls find it
                        // already enabled.
                        TryStartWorkTimeMonitorTimer();
                        SafeSetImageDiscernStatus(ImageDiscernStatus.Search);
                    }
                    // Corners are published for every detected frame, static or moving, and kept
                    // for the next comparison.
                    _viewModel.KeyPoints = detectPoints.ToObservablePoints();
                    _lastDetectPoints = detectPoints;
                }
                else
                {
                    // Losing the sheet after it had held still is reported as Rescan; the
                    // sheet then has to hold still again before enhancement.
                    if (_isPaperDectectSuccess)
                    {
                        Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "Paper detect stage is MovingAgain");
                        SafeSetImageDiscernStatus(ImageDiscernStatus.Rescan);
                    }
                    else
                    {
                        Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "Paper detect stage is Detecting");
                    }
                    _isPaperDectectSuccess = false;
                }
                GC.Collect();
            }
            catch (Exception exception)
            {
                // A failure in capture or detection skips the frame; the flag and stored corners
                // stay as they were.
                Sytazo.IO.Log.Warn("[EnhanceWorker" + _workerId + "]" + "Paper detect exception occurs.", exception);
            }
            Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "Paper detect: current status is " + _viewModel.CurrentStatus + " when end");
        }

        /// <summary>
        /// 是否稳定于上一帧的图像
        /// </summary>
        /// <param name="newestPoints"></param>
        /// <param name="lastFramePoints"></param>
        /// <returns></returns>
        private bool IsStaticToLastFrame(IList<Point> newestPoints, IList<Point> lastFramePoints)
        {
            // Both sets need exactly four corners; the first frame has no previous set, so it is
            // never static.
            if (newestPoints?.Count == 4 && lastFramePoints?.Count == 4)
            {
                // Only corners 0 and 3 span each rectangle and only the centres are compared, so a
                // sheet that grows or shrinks around the same centre still counts as static.
                Rect newestRect = new Rect(newestPoints[0], newestPoints[3]);
                Rect lastRect = new Rect(lastFramePoints[0], lastFramePoints[3]);
                return MathUtility.PixelDistance(Sytazo.Mathematics.Geometry2D.Center(newestRect), Sytazo.Mathematics.Geometry2D.Center(lastRect)) <= DetectTolerance;
            }
            Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "No enough point to calculate it's static.Count :" + newestPoints?.Count);
            return false;
        }

        /// <summary>
        /// 增强图像
        /// </summary>
        /// <returns>若返回值为false，则对应的Task停止本次函数继续等待下一次，若为true，则退出当前task</returns>
        private bool EnhanceImageAction()
        {
            Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "Begin to enhance image.");
            // Stays true when the snapshot file is missing, so the loop also ends in that case
            // without a FinishEnhance status; an exception gives false, so paper detection restarts.
            var result = true;
            // A missing snapshot skips enhancement and returns true, ending the loop with no
            // published results.
            if (File.Exists(_imageSavePath))
            {
                _viewModel.ToEhanceImagePath = _imageSavePath;
                try
                {
                    SafeSetImageDiscernStatus(ImageDiscernStatus.Enhance);
                    Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "Enhance type is " + _types);
                    // _types is a flag set; both types may be requested, and each writes its own
                    // temp file.
                    if ((_types & EnhanceImageType.ColorPhoto) != 0)
                    {
                        var output = ImageEnhanceHelper.ImageEnhance(_imageSavePath, _enhancePhotoImageSavePath, _lastDetectPoints, EnhanceType.ColorPhoto);
                        // ColorPhoto assigns result and PrintPaper ANDs into it, so both must
                        // succeed when both are requested; each path is recorded whatever the
                        // outcome.
                        result = output == EnhanceResult.Success;
                        _enhanceResults[EnhanceType.ColorPhoto] = _enhancePhotoImageSavePath;
                    }
                    if ((_types & EnhanceImageType.PrintPaper) != 0)
                    {
                        var output = ImageEnhanceHelper.ImageEnhance(_imageSavePath, _enhancePaperImageSavePath, _lastDetectPoints, EnhanceType.PrintPaper);
                        result &= output == EnhanceResult.Success;
                        _enhanceResults[EnhanceType.PrintPaper] = _enhancePaperImageSavePath;
                    }
                    if (result) // 以上都是将文档图像增强,接下来开始与VM交用得到的图像
                    {
                        // Stopping the timer here keeps a late timeout from switching a finished
                        // result to SecondError.
                        _workTimeMonitor.Stop();
                        // A fresh list is built from every entry in _enhanceResults before
                        // FinishEnhance is set.
                        _viewModel.TempImageEnhanceResults = new List<EnhanceImageInfo>();
                        foreach (var enhanceResult in _enhanceResults)
                        {
                            _viewModel.TempImageEnhanceResults.Add(new EnhanceImageInfo(enhanceResult.Key) { FilePath = enhanceResult.Value });
                        }
                        _viewModel.SetIsChoose(0);
                        SafeSetImageDiscernStatus(ImageDiscernStatus.FinishEnhance);
                    }

                    GC.Collect();
                }
                catch (Exception exception)
                {
                    // False keeps the loop running, so the next frame starts paper detection
                    // again.
                    result = false;
                    Sytazo.IO.Log.Warn("[EnhanceWorker" + _workerId + "]" +  "Image enhance exception occurs. Restart paper detect.", exception);
                }
            }
            Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "Enhacne image success: " + result + ".");
            return result;
        }

        /// <summary>
        /// 安全尝试拍照
        /// </summary>
        private void TakePhoto()
        {
            EasiCamera.Helpers.ImageHelper.SaveBitmapSourceAsJpg(EC.CameraApi.DeviceViewModel.MainPreViewElement?.CameraInstance?.CurrentSnap, System.Drawing.RotateFlipType.RotateNoneFlipNone, _imageSavePath);
            Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "Take photo");
        }

        /// <summary>
        /// 线程安全地设置ViewModal中的状态
        /// </summary>
        /// <param name="status"></param>
        private void SafeSetImageDiscernStatus(ImageDiscernStatus status)
        {
            // Once SecondError (the timeout) has been set it sticks; later status changes from this worker are
            // dropped.
            if (_cancelToken.IsCancellationRequested || _viewModel.CurrentStatus == status || _viewModel.CurrentStatus == ImageDiscernStatus.SecondError)
            {
                return;
            }
            // Invoke waits for the UI thread, so the loop does not continue until the status has
            // been applied.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "To safe set status "+ status);
                _viewModel.SetImageEnhanceStatus(status);
            });
        }

        /// <summary>
        /// 响应WorkTimeMonitor定时器，将终止循环，生成识别失败结果，对当前处理的Processor被GC回收，等待重新
        /// </summary>
        private void RoutineTerminate()
        {
            Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "RoutineTerminate" + ": current status is " + _viewModel.CurrentStatus + " when begin");
            // Stopped first because the timer would otherwise fire again after each further
            // interval.
            _workTimeMonitor.Stop();
            // A FinishEnhance status means the user has already moved on, so neither SecondError nor the
            // cancel is issued.
            if (_viewModel.CurrentStatus != ImageDiscernStatus.FinishEnhance)
            {
                Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "Enhance image Terminated.####");
                SafeSetImageDiscernStatus(ImageDiscernStatus.SecondError);
                // The status is set before the cancel, because SafeSetImageDiscernStatus drops
                // every change once cancellation is requested.
                _cancelToken.Cancel();
            }
            Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "RoutineTerminate" + ": current status is " + _viewModel.CurrentStatus + " when end");
        }

        private void TryStartWorkTimeMonitorTimer()
        {
            // The Enabled check keeps each moving frame from restarting the 10-second budget.
            if (!_workTimeMonitor.Enabled)
            {
                Sytazo.IO.Log.Info("[EnhanceWorker" + _workerId + "]" + "+++Try start WorkTimeMonitor successful---");
                _workTimeMonitor.Start();
            }
        }
    }
}
