/*
 * Polls the active camera until the detected paper stops moving. Start restarts an 8-second
 * watchdog timer and runs a loop that waits the detect interval, snapshots a frame to a temp JPEG,
 * detects the paper's corners and compares them with the previous detection. The loop returns true
 * once two consecutive detections have nearby centers, and false once the watchdog or Stop cancels
 * the shared token. _lastDetectPoints is shared between iterations and is kept across Start calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media.Imaging;
using Sytazo.IO;
using Sytazo.Mathematics;
using Sytazo.Windows.Media.Imaging;
using EasiCamera.Control.Elements_;
using EasiCamera.Helpers;
using EasiCamera.Util;
using Timer = System.Timers.Timer;
using RotateFlipType = System.Drawing.RotateFlipType;

namespace EasiCamera.Business
{
    public class PaperDetectWorker: IDisposable
    {
        /// <summary>
        /// Largest center shift, as measured by MathUtility.PixelDistance, for which two frames
        /// still count as static.
        /// </summary>
        internal double DetectTolerance { get; set; } = 80;
        private IList<Point> _lastDetectPoints;


        private readonly string _imageSavePath;
        private readonly int _paperDetectInterval;
        private readonly Timer _workTimeMonitor;
        private CancellationTokenSource _cancelToken;
        internal const int WorkTimeInMs = 8000;

        public PaperDetectWorker(int detectInterval)
        {
            _paperDetectInterval = detectInterval;
            // One fixed temp file is overwritten by every snapshot and then read back by the
            // detector.
            _imageSavePath = Path.Combine(Path.GetTempPath(), "SnapImage.jpg");
            _workTimeMonitor = new Timer { Interval = WorkTimeInMs };
            _workTimeMonitor.Elapsed += WorkTimeMonitor_Elapsed;
        }

        /// <summary>
        /// Runs on a timer thread once WorkTimeInMs passes. Cancelling makes the polling loop
        /// return false at its next check, and disabling the timer keeps it from firing again.
        /// </summary>
        private void WorkTimeMonitor_Elapsed(object sender, ElapsedEventArgs e)
        {
            _cancelToken.Cancel();
            _workTimeMonitor.Enabled = false;
        }

        public async Task<bool> Start()
        {
            _cancelToken = new CancellationTokenSource();
            // Turning Enabled off and then on restarts the countdown, so each Start gets a full
            // WorkTimeInMs.
            _workTimeMonitor.Enabled = false;
            _workTimeMonitor.Enabled = true;
            return await Task.Run(async () =>
            {
                do
                {
                    // Cancellation is only checked after each delay, so a stop can take up to one
                    // interval plus one detection to take effect.
                    await Task.Delay(_paperDetectInterval);
                    if (_cancelToken.IsCancellationRequested)
                    {
                        return false;
                    }
                } while (!IsPaperStatic());
                
                return true;
            }, _cancelToken.Token);
        }

        public void Stop()
        {
            _cancelToken?.Cancel();
        }
        
        private bool IsPaperStatic()
        {
            try
            {
                TakePhoto();
                var paperRectPoints = ImageEnhanceHelper.PaperDetect(_imageSavePath);

                if (paperRectPoints != null)
                {
                    // Only a non-null detection replaces the stored points; failed frames leave
                    // the older reference in place.
                    var isStatic = IsStaticToLastFrame(paperRectPoints, _lastDetectPoints);
                    _lastDetectPoints = paperRectPoints;

                    return isStatic;
                }

                GC.Collect();
            }
            catch (Exception e)
            {
                Log.Warn("Paper detect exception occurs.", e);
            }

            return false;
        }

        private bool IsStaticToLastFrame(IList<Point> newestPoints, IList<Point> lastFramePoints)
        {
            // Anything other than four corners on both frames counts as not static, so the first
            // detection after construction returns false.
            if (newestPoints == null
                || newestPoints.Count != 4
                || lastFramePoints == null
                || lastFramePoints.Count != 4)
            {
                return false;
            }

            // The first and fourth points are taken as opposite corners. Only the shift of the
            // rectangle's center is tested, not its size or rotation.
            var newestRect = new Rect(newestPoints[0], newestPoints[3]);
            var lastRect = new Rect(lastFramePoints[0], lastFramePoints[3]);

            var pixelDistance = MathUtility.PixelDistance(newestRect.Center(), lastRect.Center());
            
            return pixelDistance <= DetectTolerance;
        }

        private void TakePhoto()
        {
            BitmapSource photo = null;
            if (EC.CameraApi.DeviceViewModel.IsCurrentWirelessCamera)
            {
                // Slide elements are read through the UI dispatcher, so the wireless-camera frame
                // is rendered from the current slide's brush inside Invoke.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var currentSlide = EC.BoardApi.CurrentSlide;
                    var visualBrush = currentSlide.Elements.OfType<WirelessCameraVisualBrush>().FirstOrDefault();
                    photo = visualBrush?.ToImageSource();
                });
            }
            else
            {
                photo = EC.CameraApi.DeviceViewModel.MainPreViewElement
                    ?.CameraInstance
                    ?.CurrentSnap;
            }

            ImageHelper.SaveBitmapSourceAsJpg(photo, RotateFlipType.RotateNoneFlipNone, _imageSavePath);
        }

        public void Dispose()
        {
            _workTimeMonitor?.Dispose();
            _cancelToken?.Dispose();
        }
    }
}
