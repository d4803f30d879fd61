/*
 * Defines environment checks that report their progress and results to bound UI through property
 * change notifications. CheckItemStatus is the one entry point. It shows a checking notice and
 * marks the item Running, then calls the subclass Check and holds the call to at least one second.
 * It records the result, or Exceptional on any exception, marks the item Completed, asks the
 * subclass for the result notice text and reports the outcome under InnerMyouEventId. The three
 * concrete checks test camera presence and video, desktop composition, and whether the preview
 * camera is occupied.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Sytazo.IO;
using Sytazo.Windows.Localization;
using EasiCamera.Annotations;
using WPFMediaKit.DirectShow.Controls;

namespace EasiCamera
{
    public abstract class CheckItem : INotifyPropertyChanged
    {
        private CheckingStatus _checkingStatus;
        private CheckingResultStatus _resultStatus;
        private string _currentNoticeText;

        /// <summary>
        /// Event identifier passed to EC.EventReporter after every check; each subclass constructor
        /// assigns it, and GetInnerMyouEventId rejects it if it is null, empty or whitespace.
        /// </summary>
        protected string InnerMyouEventId;

        public CheckingStatus CheckingStatus
        {
            get => _checkingStatus;
            set
            {
                // Raises PropertyChanged only on a real change, whereas ResultStatus notifies on
                // every assignment, even of the same value.
                if (_checkingStatus != value)
                {
                    _checkingStatus = value;
                    OnPropertyChanged();
                }
            }
        }

        public CheckingResultStatus ResultStatus
        {
            get => _resultStatus;
            set
            {
                _resultStatus = value;
                OnPropertyChanged();
            }
        }

        public string CurrentNoticeText
        {
            get => _currentNoticeText;
            set
            {
                if (_currentNoticeText != value)
                {
                    _currentNoticeText = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Name
        {
            get;
            protected set;
        }

        public System.Windows.Media.Geometry Icon
        {
            get;
            protected set;
        }

        /// <summary>
        /// Called at the end of CheckItemStatus, so a missing id throws InvalidOperationException
        /// only after the status and notice text have already been updated.
        /// </summary>
        protected string GetInnerMyouEventId()
        {
            if (string.IsNullOrWhiteSpace(InnerMyouEventId))
            {
                throw new InvalidOperationException(
                    $"Field {nameof(InnerMyouEventId)} must be initialized in constructor function");
            }

            return InnerMyouEventId;
        }

        /// <summary>
        /// Runs synchronously on the thread that calls CheckItemStatus; any exception it throws is
        /// caught there and turned into Exceptional.
        /// </summary>
        protected abstract CheckingResultStatus Check();

        /// <summary>
        /// Called once per run with the final ResultStatus to produce the user-facing notice text.
        /// </summary>
        protected abstract string GetResultStatusNoticeText(CheckingResultStatus status);

        /// <summary>
        /// Blocks the calling thread for the whole check plus any padding, and returns the same
        /// value it stores in ResultStatus.
        /// </summary>
        public CheckingResultStatus CheckItemStatus()
        {
            var stopWatch = new Stopwatch();

            Log.Info("To check item, name is #" + Name + "#");

            CurrentNoticeText = Lang.Get("Lang.EnvironmentCheck.ItemChecking");
            CheckingStatus = CheckingStatus.Running;
            try
            {
                stopWatch.Start();
                CheckingResultStatus currentResultStatus = Check();
                stopWatch.Stop();

                // Pads fast checks up to one second: a Check taking 300 ms is followed by a 700 ms
                // sleep, and one taking 1200 ms gets none. When Check throws, no padding is
                // applied.
                if (stopWatch.ElapsedMilliseconds < 1000)
                {
                    System.Threading.Thread.Sleep(1000 - (int)stopWatch.ElapsedMilliseconds);
                }
                ResultStatus = currentResultStatus;
            }
            catch (Exception exception)
            {
                // Any exception from Check, including one rethrown from a dispatcher call, ends up
                // here, and the item is still marked Completed below.
                ResultStatus = CheckingResultStatus.Exceptional;

                Log.Info("Got an error when checking " + Name);
                Log.Warn("Got an error when checking " + Name, exception);
            }

            // The order matters: Completed is set first, then the notice text is derived from the
            // final ResultStatus, then the result is logged and reported.
            CheckingStatus = CheckingStatus.Completed;

            CurrentNoticeText = GetResultStatusNoticeText(ResultStatus);

            Log.Info($"Item check finish, result info: {this}");
            // Only Exceptional is reported as Fail; every other result value is reported as
            // Success.
            EC.EventReporter.ReportEvent(GetInnerMyouEventId(), ResultStatus == CheckingResultStatus.Exceptional ? "Fail" : "Success");
            return ResultStatus;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return $"{nameof(Name)}:{Name}, {nameof(CheckingStatus)}:{CheckingStatus}, {nameof(ResultStatus)}:{ResultStatus}";
        }
    }

    public class CameraDeviceConnnectedCheckItem : CheckItem
    {
        /// <summary>
        /// Used as the ClassGuid filter of the WMI query and formatted there with the B specifier,
        /// which adds braces around the value.
        /// </summary>
        private readonly Guid ImageDeviceGuid = Guid.Parse("{6bdd1fc6-810f-11d0-bec7-08002be2092f}");

        public CameraDeviceConnnectedCheckItem()
        {
            Name = Lang.Get("Lang.EnvironmentCheck.CameraDisconnected.Name");
            CurrentNoticeText = Lang.Get("Lang.EnvironmentCheck.CameraDisconnected.NotStartNotice");
            // FindResource throws when the key is missing, and a resource of another type leaves
            // Icon null because of the as cast.
            Icon =
                System.Windows.Application.Current.FindResource("Gemotry.EnvironmentCheck.DeviceConnected") as
                    System.Windows.Media.Geometry;

            InnerMyouEventId = "EnviromentCheck_CameraConnected";
        }

        /// <summary>
        /// The check runs in three stages: no physical video input means Exceptional at once; a
        /// preview camera with video means WorkingWell; otherwise the result depends on the WMI
        /// device status query.
        /// </summary>
        protected override CheckingResultStatus Check()
        {
            if (MultimediaUtil.PhysicsVideoInputDevices.Length == 0)
            {
                Log.Info("No camera connected.");
                return CheckingResultStatus.Exceptional;
            }

            var hasVideo = false;
            // The preview element is a WPF object, so its camera is read through the application
            // dispatcher; Invoke waits for the read and rethrows any exception from it, such as a
            // null anywhere in the chain.
            System.Windows.Application.Current.Dispatcher.Invoke(
                () =>
                {
                    hasVideo = EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera.HasVideo;
                });

            if (hasVideo)
            {
                return CheckingResultStatus.WorkingWell;
            }

            var status = CheckConnectedDeviceStatus();

            // Passes only when CheckConnectedDeviceStatus ORed WorkingWell into its result because
            // at least one device reported an accepted status.
            if ((status & CheckingResultStatus.WorkingWell) != CheckingResultStatus.WorkingWell)
            {
                return CheckingResultStatus.Exceptional;
            }
            
            return CheckingResultStatus.WorkingWell;
        }

        /// <summary>
        /// Any status other than WorkingWell, not just Exceptional, gets the failure text.
        /// </summary>
        protected override string GetResultStatusNoticeText(CheckingResultStatus status)
        {
            return status != CheckingResultStatus.WorkingWell
               ? Lang.Get("Lang.EnvironmentCheck.CameraDisconnected.Exceptional")
               : Lang.Get("Lang.EnvironmentCheck.CameraDisconnected.WorkingWell");
        }

        /// <summary>
        /// Queries Win32_PnpEntity for devices of the image class and accepts OK, Degraded or Pred
        /// Fail, compared case-insensitively. No matching device, a null or blank status, or a
        /// query error all leave the result at Exceptional.
        /// </summary>
        private CheckingResultStatus CheckConnectedDeviceStatus()
        {
            var result = CheckingResultStatus.Exceptional;
            try
            {
                var searcher =
                    new System.Management.ManagementObjectSearcher(
                        $"Select ClassGuid, Name, Status from Win32_PnpEntity where ClassGuid = '{ImageDeviceGuid:B}'");

                foreach (System.Management.ManagementBaseObject obj in searcher.Get())
                {
                    var status = obj.GetPropertyValue("Status")?.ToString();
                    if (!string.IsNullOrWhiteSpace(status))
                    {
                        if (status.Equals("ok", StringComparison.InvariantCultureIgnoreCase) ||
                            status.Equals("Degraded", StringComparison.InvariantCultureIgnoreCase) ||
                            status.Equals("Pred Fail", StringComparison.InvariantCultureIgnoreCase))
                        {
                            result |= CheckingResultStatus.WorkingWell;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // The error is only logged and the check falls back to Exceptional; nothing is
                // rethrown to CheckItemStatus.
                Log.Warn(exception);
                result = CheckingResultStatus.Exceptional;
            }

            return result;
        }
    }

    public class DisplayDriverOnlineCheckItem : CheckItem
    {
        public DisplayDriverOnlineCheckItem()
        {
            Name = Lang.Get("Lang.EnvironmentCheck.DisplayDriver.Name");
            CurrentNoticeText = Lang.Get("Lang.EnvironmentCheck.DisplayDriver.NotStartNotice");
            Icon =
                System.Windows.Application.Current.FindResource("Gemotry.EnvironmentCheck.DisplayDriver") as System.Windows.Media.Geometry;

            InnerMyouEventId = "EnviromentCheck_DisplayDriver";
        }

        protected override CheckingResultStatus Check()
        {
            // The result depends only on the wrapper's answer: false gives Exceptional and true
            // gives WorkingWell.
            if (!Util.Win32FuntionWrapper.DwmIsCompositionEnabled())
            {
                return CheckingResultStatus.Exceptional;
            }

            return CheckingResultStatus.WorkingWell;
        }

        protected override string GetResultStatusNoticeText(CheckingResultStatus status)
        {
            return status != CheckingResultStatus.WorkingWell
               ? Lang.Get("Lang.EnvironmentCheck.DisplayDriver.Exceptional")
               : Lang.Get("Lang.EnvironmentCheck.DisplayDriver.WorkingWell");
        }
    }

    public class CameraInUsingCheckItem : CheckItem
    {
        public CameraInUsingCheckItem()
        {
            Name = Lang.Get("Lang.EnvironmentCheck.CameraInUsing.Name");
            CurrentNoticeText = Lang.Get("Lang.EnvironmentCheck.CameraInUsing.NotStartNotice");
            Icon = System.Windows.Application.Current.FindResource("Gemotry.EnvironmentCheck.CameraInUsing") as
                       System.Windows.Media.Geometry;
            InnerMyouEventId = "EnviromentCheck_CameraInUsing";
        }

        protected override CheckingResultStatus Check()
        {
            // With no preview element, the null-conditional makes the comparison false, so the
            // check passes; CameraInstance itself is not null-guarded.
            if (EC.CameraApi.DeviceViewModel.MainPreViewElement?.CameraInstance.CurrentStatus == CameraStatus.Occupied)
            {
                return CheckingResultStatus.Exceptional;
            }

            return CheckingResultStatus.WorkingWell;
        }

        protected override string GetResultStatusNoticeText(CheckingResultStatus status)
        {
            return status != CheckingResultStatus.WorkingWell
               ? Lang.Get("Lang.EnvironmentCheck.CameraInUsing.Exceptional")
               : Lang.Get("Lang.EnvironmentCheck.CameraInUsing.WorkingWell");
        }
    }
}
