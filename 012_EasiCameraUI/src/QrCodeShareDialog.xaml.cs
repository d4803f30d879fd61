/*
 * Shows a QR code for sharing the selected images, either created fresh or reused from the share
 * service's cache. Without the cache, loading starts an animation, and CreateQrCodeAsync publishes
 * the selected images' upload paths on a worker thread. It then downloads the QR image from the
 * returned URL into a new temp file and shows either that image or a failure text. A press on the
 * code area either retries after a failure or hides the dialog and opens a zoom window. Unloading
 * cancels a pending publish, and the flags _canZoomIn, _isRecreateEnable and _isZooming decide
 * what a press does.
 */
namespace EasiCamera.UI
{
    using Sytazo.EasiUI;
    using Sytazo.IO;
    using Sytazo.Windows.Localization;
    using Sytazo.Windows.Notifications;
    using EasiCamera.Business;
    using EasiCamera.Helpers;
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;

    public partial class QrCodeShareDialog : ContentDialog
    {
        #region 私有变量

        /// <summary>
        /// Storyboard
        /// </summary>
        private Storyboard _storyboard;

        /// <summary>
        /// 取消令牌源
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// 最新二维码文件路径
        /// </summary>
        private string _newestQrCodeImagePath;

        /// <summary>
        /// 是否可以放大
        /// </summary>
        private bool _canZoomIn;

        /// <summary>
        /// 是否可以重新创建二维码
        /// </summary>
        private bool _isRecreateEnable;

        /// <summary>
        /// 是否正在放大
        /// </summary>
        private bool _isZooming;

        /// <summary>
        /// 创建二维码Stopwatch
        /// </summary>
        private readonly Stopwatch _stopwatch = new Stopwatch();

        /// <summary>
        /// 二维码创建失败次数
        /// </summary>
        private static int _countOfQrCodeCreateFail;

        #endregion

        #region 构造方法

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="useCacheQrCode">是否使用之前创建过的二维码</param>
        public QrCodeShareDialog(bool useCacheQrCode)
        {
            this.InitializeComponent();

            Log.Info($"Need to use cache QRCode image? {useCacheQrCode}");

            // A change of app type hides the dialog; the handler is removed again in the Unloaded
            // handler.
            EC.AppConfig.AppTypeChanged += AppConfig_AppTypeChanged;

            this.Loaded += async (sender, args) =>
                {
                    // The storyboard and the cancellation source are created only on this path, so
                    // when the cached image is used, later null-conditional calls find them null.
                    if (!useCacheQrCode) // 不使用之前创建的二维码
                    {
                        this._storyboard = this.FindResource("LoadingStroyBaord") as Storyboard;
                        this._storyboard.Begin();
                        this._cancellationTokenSource = new CancellationTokenSource();
                        await this.CreateQrCodeAsync();
                    }
                    else // 使用上次的二维码
                    {
                        this.TextBlockStatus.Text = string.Empty;

                        this.ImageLoading.Visibility = Visibility.Hidden;

                        // When the cached file is missing, the dialog stays empty with the loading
                        // image hidden and no press action enabled.
                        if (File.Exists(EC.ShareService.CacheQrCodeImagePath))
                        {
                            this._canZoomIn = true;
                            // Kept so that a zoom-in writes the same path back to the cache.
                            this._newestQrCodeImagePath = EC.ShareService.CacheQrCodeImagePath;

                            this.ImageQrCode.Source = ImageHelper.BitmapImageFromFile(EC.ShareService.CacheQrCodeImagePath);
                            this.TextBlockStatus.Text = Lang.Get("Lang.QrCodeShare.QrCodeZoomIn");
                        }
                        else
                        {
                            Log.Info($"Cache QR code image is missing.");
                        }
                    }
                };

            this.Unloaded += this.QrCodeShareDialog_Unloaded;
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// App类型变化事件回调
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void AppConfig_AppTypeChanged(object sender, AppTypeChangedArgument e)
        {
            // Hides the dialog only while it is shown.
            if (this.IsVisible)
            {
                this.Hide();
            }
        }


        /// <summary>
        /// 获取图片链接到本地
        /// </summary>
        /// <param name="qrCodeImagePath">二维码图片路径</param>
        /// <returns>任务</returns>
        private async Task<bool> RetrieveQrCodeImageFromLychee(string qrCodeImagePath)
        {
            // Returns true only if Publish reported success. When no selected image has an upload
            // path, nothing is published and the result is false.
            bool retrieveResult = false;

            try
            {
                await Task.Run(()=> {
                    // Runs on a thread pool thread and reads the view model's image list from
                    // there.
                    var selectImagePaths = EC.ImageApi.ImagesViewModel.Images.Where(x => x.IsSelected).Select(y => y.UploadToLycheeImagePath).ToList();
                    selectImagePaths=selectImagePaths.FindAll(y => !string.IsNullOrEmpty(y)).ToList();
                    if (selectImagePaths.Any())
                    {
                        EC.EventReporter.ReportEvent("QrCode_CountToShare", selectImagePaths.Count.ToString(CultureInfo.InvariantCulture));
                        Log.Info($"To publish selected images. Count:{selectImagePaths.Count}");

                        string url;
                        // Publish gets the dialog's token, which is cancelled when the dialog
                        // unloads.
                        retrieveResult = EC.ShareService.Publish(selectImagePaths, this._cancellationTokenSource.Token, out url);

                        // The image is downloaded when Publish succeeded or at least returned a
                        // URL. In the second case the file can exist while the result stays false,
                        // and CreateQrCodeAsync then treats the attempt as a failure.
                        if (retrieveResult || string.IsNullOrEmpty(url) == false)
                        {
                            WebClient webClient = null;
                            try
                            {
                                Log.Info("To download QRCode image from " + url);

                                webClient = new WebClient();
                                // DownloadFile blocks this worker thread and throws WebException
                                // on failure, which is caught below.
                                webClient.DownloadFile(url, qrCodeImagePath);

                                Log.Info("QRCode image download finished");
                            }
                            finally
                            {
                                webClient?.Dispose();
                            }
                        }
                        else
                        {
                            Log.Info("QRCode publish fail");
                        }
                    }
                });
            }
            catch (Exception ex) when (ex is WebException || ex is OperationCanceledException)
            {
                // Only web errors and cancellation become false; any other exception reaches the
                // caller.
                Log.Info("QRCode retrieve fail: " + ex.Message);
                retrieveResult = false;
            }

            return retrieveResult;
        }


        /// <summary>
        /// Dialog Unloaded事件回调
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void QrCodeShareDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            EC.AppConfig.AppTypeChanged -= AppConfig_AppTypeChanged;

            // Stopping the animation and cancelling the publish here covers a dialog that closes
            // while a code is still being created.
            this._storyboard?.Stop();
            this._cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// 二维码区域StylusDown事件回调
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private async void BorderContainer_StylusDown(object sender, StylusDownEventArgs e)
        {
            // 在放大时不允许交互，避免重复打开放大窗口
            if (this._isZooming) // 正在放大
            {
                return;
            }

            if (this._isRecreateEnable) // 点击重新创建
            {
                // After a failure, a press retries instead of zooming.
                this.RecreateQrCode();
            }
            else // 放大二维码
            {
                // Set before awaiting so that a second press during the zoom returns early;
                // ZoomInQrCodeImage clears it.
                this._isZooming = true;
                await this.ZoomInQrCodeImage();
            }
        }

        /// <summary>
        /// 二维码区域MouseDown事件回调
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private async void BorderContainer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // 在放大时不允许交互，避免重复打开放大窗口
            if (this._isZooming) // 正在放大
            {
                return;
            }

            if (this._isRecreateEnable) // 点击重新创建
            {
                this.RecreateQrCode();
            }
            else // 放大二维码
            {
                // Same flow as the stylus handler, for mouse presses.
                this._isZooming = true;
                await this.ZoomInQrCodeImage();
            }
        }

        /// <summary>
        /// 放大二维码
        /// </summary>
        /// <returns>任务</returns>
        private async Task ZoomInQrCodeImage()
        {
            // Before a code is ready, a press does nothing except clear _isZooming.
            if (this._canZoomIn)
            {
                EC.EventReporter.ReportEvent("QrCode_ZoomIn");

                // The shown path becomes the cache that a dialog opened with useCacheQrCode reads.
                EC.ShareService.CacheQrCodeImagePath = this._newestQrCodeImagePath;
                await this.HideAsync();

                // 为了避免触发一些意外的事件，所以通过新窗体打开

                var qrCodeZoomInWindow = new QrCodeZoomInWindow(this._newestQrCodeImagePath);
                // Owned by the main window, so it stays above it.
                qrCodeZoomInWindow.Owner = Application.Current.MainWindow;

                await qrCodeZoomInWindow.ShowAsync();
            }

            this._isZooming = false;
        }


        /// <summary>
        /// 重新创建二维码
        /// </summary>
        private async void RecreateQrCode()
        {
            // Reports the running failure count. The count is static, so it accumulates across all
            // dialogs in the process.
            EC.EventReporter.ReportEvent("QrCode_CreateFail", _countOfQrCodeCreateFail.ToString(CultureInfo.InvariantCulture));

            Log.Info("Recreate QR Code image");

            this._canZoomIn = false;

            this.TextBlockCreateFail.Visibility = Visibility.Hidden;

            this._isRecreateEnable = false;

            // Null when the dialog was opened with the cached image, and then no animation plays.
            this._storyboard?.Begin();

            this.ImageLoading.Visibility = Visibility.Visible;

            this.TextBlockStatus.Text = Lang.Get("Lang.QrCodeShare.QrCodeCreating");

            await this.CreateQrCodeAsync();
        }

        /// <summary>
        /// 检索到图片并创建二维码
        /// </summary>
        /// <returns>任务</returns>
        private async Task CreateQrCodeAsync()
        {
            // 生成二维码图片
            this._newestQrCodeImagePath = Path.Combine(EC.Path.TempFolder, Guid.NewGuid() + ".png");

            // Each attempt uses a new GUID-named PNG in the temp folder, so a retry never
            // overwrites an earlier image.
            Log.Info("Prepare to create QR Code. Image save to " + this._newestQrCodeImagePath);

            this._stopwatch.Restart();

            var retrieveResult = await this.RetrieveQrCodeImageFromLychee(this._newestQrCodeImagePath);

            Log.Info($"QrCode retrieve ersult:{retrieveResult}");

            this._storyboard?.Stop();

            this.ImageLoading.Visibility = Visibility.Hidden;

            this._stopwatch.Stop();

            // Elapsed time is cut to whole seconds before conversion, so 2.9 seconds is reported
            // as 2.
            EC.EventReporter.ReportEvent("QrCode_RequestCostTime", DiagnosticsLog.ConvertQrCodeRequestTimeSpan((int)this._stopwatch.Elapsed.TotalSeconds));

            // Success needs both a true result and the file on disk.
            if (retrieveResult && File.Exists(this._newestQrCodeImagePath))
            {
                this.ImageQrCode.Source = ImageHelper.BitmapImageFromFile(this._newestQrCodeImagePath);
                this.TextBlockStatus.Text = Lang.Get("Lang.QrCodeShare.QrCodeZoomIn");
                this._canZoomIn = true;
            }
            else
            {
                // Counted on every failed attempt, retries included.
                _countOfQrCodeCreateFail++;

                Log.Info($"Create QRCode fail");

                this.TextBlockCreateFail.Visibility = Visibility.Visible;
                this.TextBlockStatus.Text = string.Empty;
                // The next press on the code area retries the creation.
                this._isRecreateEnable = true;
            }
        }

        #endregion
    }
}
