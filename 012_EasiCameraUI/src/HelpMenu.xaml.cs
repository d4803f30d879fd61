/*
 * Handles the help menu's feedback and about entries; each closes the popup hosting the menu and
 * reports an event. Feedback opens a modal FeedbackDialog owned by the main window. About starts
 * an update check on a thread-pool thread and shows the about dialog without waiting. Both dialogs
 * are kept in fields so that an AppTypeChanged event can close the feedback dialog and hide the
 * about dialog.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Sytazo.EasiUI.Controls;
using Sytazo.Windows.Notifications;
using EasiCamera.Business;

namespace EasiCamera.UI
{
    /// <summary>
    /// HelpMenu.xaml 的交互逻辑
    /// </summary>
    public partial class HelpMenu
    {
        private FeedbackDialog _feedbackDialog;
        private EasiIwbAboutDialog _easiIwbAboutDialog;
        public HelpMenu()
        {
            InitializeComponent();
            EC.AppConfig.AppTypeChanged += AppConfig_AppTypeChanged;
        }

        private void AppConfig_AppTypeChanged(object sender, AppTypeChangedArgument e)
        {
            // The null-conditional calls cover the case where neither dialog has been opened yet.
            _feedbackDialog?.Close();
            _easiIwbAboutDialog?.Hide();
        }

        /// <summary>
        /// 意见反馈
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FeedbackButton_OnClick(object sender, RoutedEventArgs e)
        {
            EC.EventReporter.ReportEvent("mm_feedback");
            HideMainMenu();

            _feedbackDialog = new FeedbackDialog()
            {
                Owner = Application.Current.MainWindow
            };
            _feedbackDialog.ShowDialog();
        }

        /// <summary>
        /// 隐藏主菜单
        /// </summary>
        private void HideMainMenu()
        {
            var popup = PopupHelper.FindVisualParent<System.Windows.Controls.Primitives.Popup>(this);
            if (popup != null)
            {
                popup.IsOpen = false;
                popup.Tag = 0;
            }
        }
        /// <summary>
        /// 关于
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AboutButton_OnClick(object sender, RoutedEventArgs e)
        {
            HideMainMenu();
            EC.EventReporter.ReportEvent("mm_about");

            // Check(false) runs off the UI thread, so the about dialog opens without waiting for
            // the update check.
            ThreadPool.QueueUserWorkItem(o =>
            {
                EC.AutoUpdateService.Check(false);
            });

            _easiIwbAboutDialog = AboutDialogProvider.GetIwbAboutDialog();

            // ShowAsync is called null-conditionally, so a null result from GetIwbAboutDialog
            // shows nothing.
            _easiIwbAboutDialog?.ShowAsync();
        }

        private void ButtonVideoTutorials_Click(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
