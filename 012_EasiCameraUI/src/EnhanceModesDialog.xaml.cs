/*
 * Offers two image-enhance modes, paper and photo. Each button reports an event, runs the shared
 * StartImageEnhance with its EnhanceImageType and then closes the dialog. While the dialog is
 * open, it closes itself when CameraSwitched or AppTypeChanged fires, so a mode is never started
 * for a camera or app type that has since changed. The Closed handler removes both subscriptions
 * again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Composition;
using EasiCamera.Business;

namespace EasiCamera.UI
{
    /// <summary>
    /// EnhanceModesDialog.xaml 的交互逻辑
    /// </summary>
    public partial class EnhanceModesDialog
    {
        public EnhanceModesDialog()
        {
            InitializeComponent();

            // These events belong to objects that outlive the dialog. EnhanceModesDialog_Closed
            // detaches both handlers; without that, the closed window would stay referenced by
            // these events and its handlers would keep running.
            EC.CameraApi.CameraSwitched += CameraApi_CameraSwitched;
            EC.AppConfig.AppTypeChanged += AppConfig_AppTypeChanged;
            Closed += EnhanceModesDialog_Closed;
        }

        private void EnhanceModesDialog_Closed(object sender, System.EventArgs e)
        {
            EC.CameraApi.CameraSwitched -= CameraApi_CameraSwitched;
            EC.AppConfig.AppTypeChanged -= AppConfig_AppTypeChanged;
        }

        private void AppConfig_AppTypeChanged(object sender, AppTypeChangedArgument e)
        {
            Close();
        }

        private void CameraApi_CameraSwitched(object sender, ValueChangeEventArgs<CameraInfo> e)
        {
            Close();
        }

        /// <summary>
        /// 文件增强
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonPaperEnhance_Click(object sender, RoutedEventArgs e)
        {
            EC.EventReporter.ReportEvent("ie_PaperMode");
            StartImageEnhance(EnhanceImageType.PrintPaper);

            Close();
        }

        /// <summary>
        /// 照片增强
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonPhotoEnhance_Click(object sender, RoutedEventArgs e)
        {
            EC.EventReporter.ReportEvent("ie_PhotoMode");
            StartImageEnhance(EnhanceImageType.ColorPhoto);

            Close();
        }

        /// <summary>
        /// Sizes are made uniform before entering enhance mode, and the status is set to PrepareSearch
        /// only after the mode is entered.
        /// </summary>
        private void StartImageEnhance(EnhanceImageType types)
        {
            // The view model is resolved from Container.Current rather than held by the dialog,
            // because the dialog closes right after this call.
            var imageDiscernViewModel = Container.Current.Get<ImageDiscernViewModel>();
            PictureOperateController.CurrentController.SizeUniform();
            imageDiscernViewModel.EnterImageEnhance(types);
            imageDiscernViewModel.SetImageEnhanceStatus(ImageDiscernStatus.PrepareSearch);
        }
    }
}
