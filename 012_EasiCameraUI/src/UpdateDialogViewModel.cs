using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Sytazo.Windows.Input;
using Sytazo.Windows.Localization;

namespace EasiCamera.UI
{
    /// <summary>
    /// What the About dialog shows of the update check: whether a new version is found, ready or
    /// out of reach, its number and the check's state; Update installs it.
    /// </summary>
    public class UpdateDialogViewModel : INotifyPropertyChanged
    {
        private static UpdateDialogViewModel _instance;

        private UpdateDialogViewModel()
        {
            Update = new DelegateCommand(() => EC.AutoUpdateService.Update());
            EC.AutoUpdateService.Checking += (sender, e) =>
                Application.Current.Dispatcher.BeginInvoke(new Action(() => OnChecking(e)));
        }

        public static UpdateDialogViewModel Instance => _instance ?? (_instance = new UpdateDialogViewModel());

        public bool HasUpdate => EC.AutoUpdateService.HasUpdate;

        public bool IsUpdateReady => EC.AutoUpdateService.IsUpdateReady;

        public bool IsBadNetwork { get; private set; }

        public string NewVersion => EC.AutoUpdateService.NewVersion?.ToString();

        /// <summary>
        /// The check's state, or the download's percentage while a found update downloads.
        /// </summary>
        public string Message { get; private set; }

        public ICommand Update { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnChecking(CheckingEventArgs e)
        {
            IsBadNetwork = e.Progress == CheckingProgress.BadNetwrok;
            Message = e.Progress == CheckingProgress.UpdateChecked && e.DownLoadPercent > 0
                ? e.DownLoadPercent + "%"
                : Lang.Get("Lang.Update." + e.Progress);
            foreach (var name in new[] { nameof(HasUpdate), nameof(IsUpdateReady), nameof(IsBadNetwork), nameof(NewVersion), nameof(Message) })
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
