/*
 * On module start-up, probes HID devices for one interactive board. When the board is found,
 * writing switches to a hardware-accelerated pen mode that publishes writing events, and eraser
 * gestures are tuned. TryDecideSmartBoard runs synchronously inside Initialize: it filters device
 * paths by the vid/pid pair, probes each on its own background thread with a 64-byte report, and
 * gives each probe up to one second. A reply marked at byte 5 invokes the callback, which sets the
 * default pen mode and queues SetSmallEraser on the UI dispatcher. The file also declares the
 * request type for an OCR call.
 */
using Sytazo;
using Sytazo.Composition;
using Sytazo.Net;
using Sytazo.Net.Http;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Ink.HardwareAccelaratedInks;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Settings;
using Sytazo.Windows;
using Sytazo.Windows.Monitor;
using EasiCamera.Control;
using EasiCamera.Util;
using HidLibrary;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Sytazo.IO;

namespace EasiCamera.Business
{
    [Module]
    public class SmartBoardModule : IModule
    {
        public void Initialize()
        {
            // Makes the callback's work run once even if several probes report a match.
            bool isFind = false;
            var dispatcher = Dispatcher.CurrentDispatcher;
            // Blocks Initialize for up to about one second per matching device path.
            TryDecideSmartBoard(() =>
            {
                if (isFind)
                    return;

                isFind = true;
                PenModeProvider.DefaultPenMode = typeof(CameraHardwareAccelaratedWritingMode);
                // The callback runs on a probe thread, so SetSmallEraser is queued on the
                // dispatcher of the thread that runs Initialize.
                dispatcher.InvokeAsync(SetSmallEraser, DispatcherPriority.Send);
            });
        }

        private static void TryDecideSmartBoard(Action whenFoundBoard)
        {
            // If the hardware is not recognised as IWB or no device has this pair, nothing is
            // probed and the default pen mode is unchanged.
            if (HardwareRecognizer.IsIwb)
            {
                var vid = 0x1ff7;
                var pid = 0x0f20;

                if (HardwareRecognizer.Find(pid, vid))
                {
                    // Both ids are formatted as four lowercase hex digits and matched as an
                    // ordinal substring of each device path.
                    var strSearch = $"vid_{vid:x4}&pid_{pid:x4}";
                    var devices = HardwareRecognizer.GetDeviceList().Where(deviceItem => deviceItem.IndexOf(strSearch, StringComparison.Ordinal) >= 0);

                    // Shared by all probe threads: a reply whose byte 5 equals 0x01 is a match,
                    // and the flag keeps later matches from invoking the callback.
                    bool isFind = false;

                    foreach (var probeThread in devices.ToList().Select(devicePath => new Thread(() =>
                    {
                        // A 64-byte report with the first four bytes set and the rest zero.
                        byte[] sendData = new byte[64];
                        sendData[0] = 0xfc;
                        sendData[1] = 0xea;
                        sendData[2] = 0x05;
                        sendData[3] = 0x00;
                        try
                        {
                            HardwareRecognizer.Confirm(vid, pid, devicePath, 64, sendData, data =>
                            {
                                if (data[5] == 0x01 && !isFind)
                                {
                                    isFind = true;
                                    whenFoundBoard?.Invoke();
                                }
                            });
                        }
                        catch (ThreadAbortException)
                        {
                            // Aborting at the one-second deadline raises ThreadAbortException
                            // here, and ResetAbort lets the thread end without rethrowing. Other
                            // errors are swallowed, so a failing device simply yields no match.
                            Thread.ResetAbort();
                        }
                        catch (Exception)
                        {
                        }
                    }) { IsBackground = true }).ToList())
                    {
                        // ToList creates every thread up front, but each is started only after the
                        // previous Join returns. Join waits up to 1 s and the token aborts the
                        // thread at the same deadline, so probes run one after another.
                        probeThread.Start();
                        CancellationTokenSource timer = new CancellationTokenSource();
                        timer.Token.Register(() => { probeThread.Abort(); });
                        timer.CancelAfter(1000);
                        probeThread.Join(TimeSpan.FromMilliseconds(1000));
                    }
                }
            }
        }

        private void SetSmallEraser()
        {
            // 20 units shorter than the default eraser; a touch area counts as an eraser gesture
            // only when it is strictly larger in both dimensions.
            var minSize = new Size(EraserSettings.DefaultEraserSize.Width, EraserSettings.DefaultEraserSize.Height - 20);
            EraserGestureSettings.MinEraserSize = minSize;
            EC.BoardApi.Board.GetSettings<EraserGestureSettings>().OnIsEraserGesture =
                (size, source) => size.Width > minSize.Width && size.Height > minSize.Height;
            EC.BoardApi.Board.GetSettings<EraserGestureSettings>().OnIsEraserGesture =
                (size, source) => size.Width > minSize.Width && size.Height > minSize.Height;
            EC.BoardApi.Board.GetSettings<EraserGestureSettings>().CloseDurationFromInputStarting = TimeSpan.FromMilliseconds(200);
            EC.BoardApi.Board.GetSettings<EraserGestureSettings>().CloseDurationFromInputStarting = TimeSpan.FromMilliseconds(200);
            // Touch areas are turned into eraser scale factors by ToEraserSize, against the same
            // minimum.
            EC.BoardApi.Board.GetSettings<EraserGestureSettings>().TouchAreaToEraserSizeConversionAlgorithm =
                (size, source) => ToEraserSize(size, minSize);
            EC.BoardApi.Board.GetSettings<EraserGestureSettings>().TouchAreaToEraserSizeConversionAlgorithm =
                (size, source) => ToEraserSize(size, minSize);
        }

        /// <summary>
        /// Height is damped by 1.78 before the two ratios are compared. For example, a 60×48 touch
        /// with a 40×30 minimum gives max(1.5, 0.90) = 1.5, then 1.95 on a narrow screen. A 30×30
        /// touch gives 0.75, then 0.975 on a narrow screen, which is raised to 1.5.
        /// </summary>
        private static double ToEraserSize(Size size, Size minSize)
        {
            var ratio = Math.Max(size.Width / minSize.Width, size.Height / minSize.Height / 1.78);
            // Primary screens narrower than 2000 pixels get a factor 30% larger.
            if (PrimaryDevice.PixelBounds.Width < 2000)
            {
                ratio *= 1.3;
            }

            // 1.5 is the floor for the returned factor.
            ratio = ratio > 1.5 ? ratio : 1.5;
            return ratio;
        }
    }

    /// <summary>
    /// Publishes "WritingStarted" and "WritingCompleted" through the container's EventAggregator
    /// after the base handling. A cancelled stroke also publishes "WritingCompleted", so
    /// subscribers treat it as an ended stroke.
    /// </summary>
    public class CameraHardwareAccelaratedWritingMode : HardwareAccelaratedWritingMode, IWritingPenMode
    {
        protected override void OnWritingStarted(System.Windows.Input.StylusPlugIns.RawStylusInput rawStylusInput, WritingContext context)
        {
            base.OnWritingStarted(rawStylusInput, context);
            Container.Current.Get<EventAggregator>().Publish("WritingStarted");
        }

        protected override void OnWritingCanceled(int deviceId, Element ink)
        {
            base.OnWritingCanceled(deviceId, ink);
            Container.Current.Get<EventAggregator>().Publish("WritingCompleted");
        }

        protected override void OnWritingCompleted(int deviceId, Element ink)
        {
            base.OnWritingCompleted(deviceId, ink);
            Container.Current.Get<EventAggregator>().Publish("WritingCompleted");
        }
    }

    /// <summary>
    /// Body for a POST to "/ocr"; the image goes as a base64 string under the JSON name
    /// "image_base64".
    /// </summary>
    [Request("/ocr", RequestMethods.POST)]
    [DataContract]
    class GetOcrTextRequest : JsonRequest
    {
        [DataMember(Name = "image_base64")]
        public string ImageBase64 { get; set; }
    }
}
