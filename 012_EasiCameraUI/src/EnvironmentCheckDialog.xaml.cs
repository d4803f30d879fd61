/*
 * Runs an environment check. On Loaded it builds a fresh EnviromentCheckViewModel around a new
 * EnvironmentChecker and uses it as DataContext, and the check-now and cancel buttons start or
 * cancel that checker. Any button click inside ListBoxCheckItems opens the product download page.
 * The feedback button attaches a PNG snapshot of this dialog to a modal FeedbackDialog, then
 * closes this dialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using Sytazo.Windows.Localization;
using EasiCamera.Business;
using EasiCamera.Util;

namespace EasiCamera.UI
{
    /// <summary>
    /// EnvironmentCheckDialog.xaml 的交互逻辑
    /// </summary>
    public partial class EnvironmentCheckDialog
    {
        private EnviromentCheckViewModel _viewModel;
        public EnvironmentCheckDialog()
        {
            InitializeComponent();
            Loaded += EnvironmentCheckDialog_Loaded;
            Unloaded += EnvironmentCheckDialog_Unloaded;
            // Passing true for handledEventsToo makes the handler run even when a button in the
            // list has already marked its Click as handled. The Unloaded handler removes it again.
            ListBoxCheckItems.AddHandler(ButtonBase.ClickEvent,new RoutedEventHandler(ButtonUpdateNewVersion_Click),true);
        }

        private void EnvironmentCheckDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            ListBoxCheckItems.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(ButtonUpdateNewVersion_Click));
        }

        private void EnvironmentCheckDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // _viewModel is assigned only here, so ButtonCheckNow_Click and
            // ButtonCheckCancel_Click rely on Loaded having run first.
            _viewModel = new EnviromentCheckViewModel(new EnvironmentChecker());
            DataContext = _viewModel;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ButtonCheckNow_Click(object sender, RoutedEventArgs e)
        {
            //首次监测，判监测中状态
            if (_viewModel.Checker.CheckingStatus != CheckingStatus.Running)
            {
                // A click while the check is Running is ignored, so a second click neither
                // restarts the check nor reports a second start event.
                EC.EventReporter.ReportEvent("EnviromentCheck_Start");
                _viewModel.Checker.CheckStart();
            }        
        }

        private void ButtonUpdateNewVersion_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(@"http://downloads.example/product/EasiCamera");
        }

        //一键送反馈
        private void ButtonFeedback_Click(object sender, RoutedEventArgs e)
        {
            var feedbackDialog = new FeedbackDialog()
            {
                Owner = this
            };
           // The file name comes from a localized string, so the path differs by UI language. A
           // failed snapshot just leaves the form without an image.
           var capturePath = Path.Combine(EC.Path.TempFolder,Lang.Get("Lang.EnvironmentCheck.FeedbackImage") +".png");
            //当检测框界面截图成功完成，则把图片增加到意见反馈中
            if (VisualHelper.VisualElementPngSnapshot(this, capturePath))
            {
                feedbackDialog.AddUploadImages(new List<string>() { capturePath });
            }         
            feedbackDialog.ShowDialog();  
            //环境检测框关闭
            Close();
        }

        private void ButtonCheckCancel_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Checker.CheckCancel();
        }
    }
}
