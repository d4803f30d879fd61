/*
 * Handles the clicks of the main menu's buttons. Each handler first closes the Popup that hosts
 * the menu through HideMainMenu, reports a usage event, and then starts an external program, opens
 * a dialog or runs the close command. The feedback and about dialogs are kept in fields so that an
 * app-type change, subscribed in the constructor, can close or hide whichever of them is still
 * open.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using EasiCamera.Helpers;
using EasiCamera.Util;
using Sytazo.EasiUI.Controls;
using Sytazo.Windows.Notifications;
using Sytazo.Windows.Localization;

namespace EasiCamera.UI
{
    public partial class MainMenu
    {
        /// <summary>
        /// Holds the latest feedback dialog, replaced on each click, so that AppTypeChanged can
        /// close it.
        /// </summary>
        private FeedbackDialog _feedbackDialog;
        /// <summary>
        /// Set from AboutDialogProvider and may be null; AppTypeChanged only hides this dialog
        /// rather than closing it.
        /// </summary>
        private EasiIwbAboutDialog _easiIwbAboutDialog;

        public MainMenu()
        {
            InitializeComponent();
            EC.AppConfig.AppTypeChanged += AppConfig_AppTypeChanged;
        }

        private void StartEasiVkeButton_OnClick(object sender, RoutedEventArgs e)
        {
            HideMainMenu();
            // The Vke program is tried first and the JJS path is the fallback. A notice appears
            // only when neither is detected, and the usage event below is reported in all three
            // branches.
            if (SoftwareDetector.IsEasiVkeInstalled())
            {
                ProcessHelper.StartProcess(SoftwareDetector.VkePath);
            }
            else if (SoftwareDetector.IsEasiActionInstalled())
            {
                ProcessHelper.StartProcess(SoftwareDetector.JJSPath);
            }
            else
            {
                MessageDialog confirmDialog = new MessageDialog(Lang.Get("Lang.Info.VkeJJSConfirm"), Lang.Get("Lang.NoticeTitle"))
                {
                    OwnerWindow = Application.Current.MainWindow
                };
                EC.Notification.ShowAsync(confirmDialog);
            }

            EC.EventReporter.ReportEvent("tb_startEasiVke");
        }

        /// <summary>
        /// 退出工具
        /// </summary>
        private void ExitButton_OnClick(object sender, RoutedEventArgs e)
        {
            HideMainMenu();
            EC.EventReporter.ReportEvent("mm_exit");
            // The menu is hidden and the event reported before the close command runs.
            ECCommands.ExecuteCommand(ECCommands.Close);
        }

        /// <summary>
        /// 帮助模块点击
        /// </summary>
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
        }
        

        private void AppConfig_AppTypeChanged(object sender, AppTypeChangedArgument e)
        {
            _feedbackDialog?.Close();
            _easiIwbAboutDialog?.Hide();
        }

        /// <summary>
        /// 意见反馈点击事件
        /// </summary>
        private void FeedbackButton_OnClick(object sender, RoutedEventArgs e)
        {
            EC.EventReporter.ReportEvent("mm_feedback");
            HideMainMenu();
            _feedbackDialog = new FeedbackDialog { Owner = Application.Current.MainWindow };
            // ShowDialog is modal, so this handler returns only after the feedback dialog closes.
            _feedbackDialog.ShowDialog();
        }

        /// <summary>
        /// 隐藏主菜单
        /// </summary>
        private void HideMainMenu()
        {
            // Walks up the visual tree to the hosting Popup; when the menu is not inside one,
            // nothing is closed.
            Popup popup = this.FindVisualParent<Popup>();
            if (popup != null)
            {
                popup.IsOpen = false;
                popup.Tag = 0;
            }
        }

        /// <summary>
        /// 关于点击事件
        /// </summary>
        private void AboutButton_OnClick(object sender, RoutedEventArgs e)
        {
            HideMainMenu();
            EC.EventReporter.ReportEvent("mm_about");
            // 非阻塞当前线程操作
            ThreadPool.QueueUserWorkItem(o => EC.AutoUpdateService.Check(false));
            // The provider may return null, and the null-conditional call then skips showing
            // anything.
            _easiIwbAboutDialog = AboutDialogProvider.GetIwbAboutDialog();
            _easiIwbAboutDialog?.ShowAsync();
        }

        /// <summary>
        /// 视频教程
        /// </summary>
        private void ButtonVideoTutorials_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 检测环境
        /// </summary>
        private void DetectButton_Click(object sender, RoutedEventArgs e)
        {
            HideMainMenu();
            // Held only locally and shown modally, so unlike the feedback dialog an app-type
            // change does not close it.
            var envCheckDialog = new EnvironmentCheckDialog
            {
                Owner = Application.Current.MainWindow
            };
            envCheckDialog.ShowDialog();
        }
    }
}
