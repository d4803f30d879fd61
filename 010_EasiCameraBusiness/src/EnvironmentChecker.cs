/*
 * Runs four device checks in order on a background task and reports progress through bindable
 * properties. InitializeChecker runs at construction and after a cancel. It rebuilds the items and
 * resets the status, notice text and pass flag. CheckStart resets the items, runs them until done
 * or cancelled, then on normal completion sets Completed and picks a notice. CheckCancel cancels
 * the run and resets at once, without waiting for the loop.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.IO;
using Sytazo.Linq;
using Sytazo.Windows.Localization;
using EasiCamera.Annotations;

namespace EasiCamera.Business
{

    /// <summary>
    /// 环境检查模块，用于检查设备是否能正常工作
    /// </summary>
    public class EnvironmentChecker : INotifyPropertyChanged
    {
        /// <summary>
        /// Source of the latest run. It is created only in CheckStart, so CheckCancel before any
        /// start has nothing to cancel.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;
        private CheckingStatus _checkingStatus;

		private string _currentNoticeText;
        /// <summary>
        /// Starts true and is cleared by any check item that reports a warning or throws; CheckStart
        /// and InitializeChecker reset it.
        /// </summary>
        private bool _allCheckItemPass = true;
		public EnvironmentChecker()
		{
			CheckItems = new ObservableCollection<CheckItem>();
			InitializeChecker();
		}

		public ObservableCollection<CheckItem> CheckItems { get; private set; }

		/// <summary>
		/// Builds new item objects on each call, so a reset after cancel never reuses items from
		/// the cancelled run.
		/// </summary>
		private IEnumerable<CheckItem> CheckItemsGenerate()
		{
			return new ObservableCollection<CheckItem>
			{
				new CameraDeviceConnnectedCheckItem(),
				new DisplayDriverOnlineCheckItem(),
				new CameraInUsingCheckItem(),
				new SoftwareCheckItem()
			};
		}

        public CheckingStatus CheckingStatus
        {
            get { return _checkingStatus; }
            set
            {
                if (_checkingStatus != value)
                {
                    _checkingStatus = value;
                    OnPropertyChanged();
                }
            }
        }

        public string CurrentNoticeText {
            get {
                return _currentNoticeText;
            }
            set {
                if(_currentNoticeText != value) {
                    _currentNoticeText = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Also set from inside the Task.Run body, so its change notification can be raised off the
        /// calling thread.
        /// </summary>
        public bool AllCheckItemPass {
            get { return _allCheckItemPass; }
            set {
                if (_allCheckItemPass != value) {
                    _allCheckItemPass = value;
                    OnPropertyChanged();
                }
            }
        }

		/// <summary>
		///     开始环境检查，可撤销
		/// </summary>
		public void CheckStart()
		{
		    Log.Info("To start enviroment checker.");
		    CurrentNoticeText = Lang.Get("Lang.EnvironmentCheck.CheckingNotice");
			CheckingStatus = CheckingStatus.Running;

			CheckItems.ForEach(c => c.CheckingStatus = CheckingStatus.Ready);
			AllCheckItemPass = true;
            // The run keeps its own token source and items: a cancel replaces the items and a new
            // start the source, and a cancelled run's warnings don't reach the next run.
            var cancelTokenSource = _cancelTokenSource = new CancellationTokenSource();
            var checkItems = new List<CheckItem>(CheckItems);
			Task.Run(() =>
			{
			    try
			    {
			        // Items run one at a time. The token is checked before each item, so a cancel
			        // takes effect between items, not during one.
			        for (var i = 0; !cancelTokenSource.IsCancellationRequested && i < checkItems.Count; i++)
			        {
			            // A warning that arrives after cancellation doesn't clear the pass flag.
			            if (checkItems[i].CheckItemStatus() == CheckingResultStatus.Exceptional && !cancelTokenSource.IsCancellationRequested)
			                AllCheckItemPass = false;
			        }
			        // Throwing with the token given to Task.Run ends the task as Canceled rather
			        // than faulted, so the continuation skips the summary.
			        if (cancelTokenSource.IsCancellationRequested)
			            cancelTokenSource.Token.ThrowIfCancellationRequested();
			    }
			    catch (OperationCanceledException)
			    {
			        Log.Info("Cancel enviroment checking completely.");
			        throw;
			    }
			    catch (Exception ex)
			    {
			        // Other exceptions are logged and not rethrown, so the task still completes
			        // and the summary is shown, as exceptional.
			        AllCheckItemPass = false;
			        Log.Warn(ex);
			    }
            }, cancelTokenSource.Token).ContinueWith(r =>
			{
			    // Runs on every outcome, but updates status and notice only after an uncancelled
			    // run without an escaped exception.
			    if (!r.IsCanceled && r.Exception == null)
                {
                    CheckingStatus = CheckingStatus.Completed;
                    CurrentNoticeText = Lang.Get(_allCheckItemPass ? "Lang.EnvironmentCheck.WorkingWellNotice" : "Lang.EnvironmentCheck.ExceptionalMainNotice");
			    }
			});
		}

		/// <summary>
		/// Reports the event, cancels, and resets the checker immediately. The background loop
		/// stops at its next token check.
		/// </summary>
		public void CheckCancel()
        {
			Log.Info("To cancel enviroment checking.");
		    EC.EventReporter.ReportEvent("EnviromentCheck_Cancel");
            _cancelTokenSource.Cancel();
			InitializeChecker();
		}

        private void InitializeChecker()
        {
            CheckingStatus = CheckingStatus.NotStart;
			
			CurrentNoticeText = Lang.Get("Lang.EnvironmentCheck.NotStartNotice");

            CheckItems.Clear();
            CheckItemsGenerate().ForEach(x => CheckItems.Add(x));
            AllCheckItemPass = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;


		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
		    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

	    public override string ToString()
	    {
            return $@"{nameof(CheckingStatus)}:{CheckingStatus}, CheckItemsCount:{CheckItems.Count}";
        }
    }
}
