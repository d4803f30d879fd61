/*
 * Runs one enhancement worker at a time and asks the view model to rescan after a worker finishes.
 * Start cancels any earlier worker, builds a new one from the stored interval and tolerance, and
 * chains a continuation on its task. If that task ends neither cancelled nor faulted, the
 * continuation waits 2.5 seconds and then, unless Stop has cancelled the processor's own token,
 * sets Rescan on the UI thread. Once Stop has run, the token stays cancelled, so this instance
 * never issues Rescan again.
 */
using EasiCamera.Util;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using Tracer = Sytazo.IO.Log;

namespace EasiCamera.Business
{
    /// <summary>
    /// 图像加强实现类，用于处理图像加强相关事物，实现循环
    /// </summary>
    class ImageEnhanceProcessor
    {
        private readonly int _detectInterval; // 检测间隔(毫秒)
        private readonly int _detectTolerance; // 静态判断误差像素
        private readonly ImageDiscernViewModel _viewModel; // 控制图像识别VM
        private ImageEnhanceWorker _currentWorker;  // 当前执行任务worker
        /// <summary>
        /// Cancelled only by Stop and never reset; it gates the delayed rescan, not the worker
        /// loop.
        /// </summary>
        private readonly CancellationTokenSource _cancelToken;

        internal ImageEnhanceProcessor(int detectInterval,int detectTolerance, ImageDiscernViewModel viewModel)
        {
            _detectInterval = detectInterval;
            _detectTolerance = detectTolerance;
            _viewModel = viewModel;
            _cancelToken = new CancellationTokenSource();
        }

        internal void Start(EnhanceImageType types)
        {
            // Cancelling first keeps the old loop from running beside the new one; the old task
            // then ends Canceled, so its continuation skips the rescan.
            _currentWorker?.CancelWork();
            _currentWorker = new ImageEnhanceWorker(_detectInterval, types) {DetectTolerance = _detectTolerance};

            _currentWorker.StartWork().ContinueWith(async workTask =>
            {
                Tracer.Info("[ImageEnhanceProcessor]Routine work finished.Result status is " + workTask.Status + ", and exception is null? " + (workTask.Exception == null));
                // A worker stopped by its timeout or by CancelWork throws cancellation and ends
                // Canceled, so only a worker that left its loop normally reaches the rescan.
                if (workTask.Status != TaskStatus.Canceled && workTask.Exception == null)
                {
                    await Task.Delay(2500);
                    if (!_cancelToken.IsCancellationRequested)
                    {
                        Tracer.Info("[ImageEnhanceProcessor]Begin to rescan");
                        // The continuation runs on a pool thread, so the status change is
                        // marshalled to the UI dispatcher.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            _viewModel.SetImageEnhanceStatus(ImageDiscernStatus.Rescan);
                        });
                    }
                    else
                    {
                        Tracer.Info("[ImageEnhanceProcessor]Cancel rescan since processor has stopped");
                    }
                }
            });
        }

        internal void Stop()
        {
            _cancelToken?.Cancel();
            _currentWorker?.CancelWork();
        }
    }
}
