/*
 * Saves the current frame to the photo folder, exports images through file and folder dialogs, and
 * copies outside image files into the photo folder. CaptureImage allows one save per 500 ms and
 * raises ImageCapturing first. On a worker task it then hands the snapshot and the save to the UI
 * dispatcher, which raises ImageCaptured with the saved path. The snapshot comes from a wireless
 * camera brush on the current slide when one exists, otherwise from the main preview camera.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.IO;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Localization;
using Sytazo.Windows.Notifications;
using EasiCamera.Control.Elements_;
using EasiCamera.Helpers;
using System.Windows;
namespace EasiCamera.Business.Services
{
    /// <summary>
    /// 图片服务（提供摄像图片操作的相关方法）
    /// </summary>
    public class ImageService : IImageService
    {
        public GlobalImageViewModel ImagesViewModel { get; set; } = new GlobalImageViewModel();
        private DateTime _lastCaptureTime;
        /// <summary>
        /// Minimum gap between two captures that actually save.
        /// </summary>
        private readonly TimeSpan _captureInterval = TimeSpan.FromMilliseconds(500);

        public ImageService()
        {
            // Because the clock starts at construction, a capture within 500 ms of it is also
            // throttled.
            _lastCaptureTime = DateTime.Now;
        }

        /// <summary>
        /// 截取图片
        /// </summary>
        /// <returns>返回截取图片的路径</returns>
        public async Task<string> CaptureImage()
        {
            string desPath = null;
            var snapTime = DateTime.Now;
            // Worked example: with captures at 0 ms and 300 ms, 300 < 500, so the second returns
            // null at once; a capture at 600 ms proceeds. Milliseconds is the millisecond
            // component of the TimeSpan, which equals the total only while the interval stays
            // under one second.
            if (Math.Abs((_lastCaptureTime - snapTime).TotalMilliseconds) >= _captureInterval.Milliseconds)
            {
                // The time is stamped before saving, so a failed capture still starts a new
                // interval.
                _lastCaptureTime = snapTime;
                var destDir = EC.Path.CurrentPhotoSaveFolder;
                try
                {
                    if (!Directory.Exists(destDir))
                    {
                        Directory.CreateDirectory(destDir);
                    }

                    // Raised before the snapshot is taken, including on runs that end up saving
                    // nothing.
                    RaiseImageCapturing();
                    await Task.Run(() =>
                    {
                        #region  判断当前投射方式
                        // The brush lookup runs on the worker thread, while the snapshot and save
                        // run on the UI dispatcher. Invoke blocks the worker until they finish, so
                        // desPath is set before the await completes.
                        var visualBrush = EC.BoardApi.CurrentSlide.Elements.OfType<WirelessCameraVisualBrush>().FirstOrDefault();
                        System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            // A brush snapshot is rotated by the slide's RotateAngle, which
                            // requires the current slide to be a TransformSlide. The camera path
                            // clones CurrentSnap and yields null if any link in the chain is null.
                            var bitmap = visualBrush != null
                                ? visualBrush.CurrentSnap.ImageSourceToBitmapSource((int)((TransformSlide)EC.BoardApi.CurrentSlide).RotateAngle)
                                : EC.CameraApi.DeviceViewModel.MainPreViewElement?.CameraInstance?.CurrentSnap?.Clone();

                            //保存图片至指定文件夹
                            if (bitmap != null)
                            {
                                // Brush captures are saved as PNG; camera captures are saved as
                                // JPG with ImageHelper.ImageRotateFlipType applied.
                                var imageName = visualBrush != null ? ReservedValues.DefaultNewPngImageFileName : ReservedValues.DefaultNewJpgImageFileName;
                                var destFile = Path.Combine(destDir, imageName);
                                if (visualBrush != null)
                                {
                                    bitmap.SaveBitmapSourceAsPng(destFile);
                                }
                                else
                                {
                                    bitmap.SaveBitmapSourceAsJpg(ImageHelper.ImageRotateFlipType, destFile);
                                }
                                GC.Collect();
                                desPath = destFile;
                                // Raised on the dispatcher thread with the saved path, before
                                // CaptureImage returns.
                                RaiseImageCaptured(destFile);
                            }
                        })); 
                        #endregion
                    });
                }
                catch (Exception e)
                {
                    // Any exception, including one rethrown from Dispatcher.Invoke, shows a
                    // localized notice and is logged; desPath then stays null.
                    EC.BoardApi.RaiseNotifyMessage(Lang.Get("Lang.Error.CaptureFailed"));
                    Log.Warn("error taking picture: " + e);
                }
                finally
                {
                    GC.Collect();
                }
            }

            // Null when throttled, when no snapshot was available, or when saving failed.
            return desPath;
        }

        public event EventHandler<string> ImageCaptured;
        public event EventHandler ImageCapturing;
        public void RaiseImageCaptured(string path)
        {
            ImageCaptured?.Invoke(this, path);
        }

        /// <summary>
        /// 导出图片
        /// </summary>
        /// <param name="imageSource">图片源</param>
        public void SaveImage(ImageSource imageSource)
        {
            // A null source does nothing, and a source that is not a BitmapSource is skipped at
            // the save call.
            if (imageSource != null)
            {
                var fileDialog = new FileDialog
                {
                    Type = FileDialogType.Save,
                    Title = Lang.Get("Lang.Export.Export"),
                    DefaultExt = "png",
                    AddExtension = false,
                    Filter = "PNG(*.png)|",
                    FileName = Lang.Get("Lang.Export.DefaultName") + DateTime.Now.ToString("yyyyMMddHHmmss")
                };
                if (EC.Notification.ShowFileDialog(fileDialog) == MessageResult.Positive)
                {
                    // The extension check ignores case, so Photo.PNG is kept as is while photo.jpg
                    // becomes photo.jpg.png.
                    if (Path.GetExtension(fileDialog.FileName)?.ToLower() != ".png")
                    {
                        fileDialog.FileName += ".png";
                    }

                    (imageSource as BitmapSource)?.SaveBitmapSourceAsPng(fileDialog.FileName);
                }
            }
        }

        /// <summary>
        /// 将图片复制到内部图片存储空间
        /// </summary>
        /// <param name="filePath">文件地址</param>
        /// <returns></returns>
        public string CopyImage(string filePath)
        {
            var filesDir = EC.Path.CurrentPhotoSaveFolder;
            if (!Directory.Exists(filesDir))
            {
                Directory.CreateDirectory(filesDir);
            }

            // The name is a second-resolution timestamp followed by a 32-digit hex GUID in N
            // format and the source's extension. The existence check below can only trip on a
            // repeated GUID.
            var newFileName = $"{DateTime.Now:yyyy-MM-dd_HH-mm-ss}{Guid.NewGuid():N}" + Path.GetExtension(filePath);
            var destFile = Path.Combine(filesDir, newFileName);
            if (File.Exists(destFile))
            {
                EC.Notification.ShowInfo($"{filesDir}中已存在" + filesDir + "已存在名为" + newFileName + "的图片");
                return string.Empty;
            }

            // When the source file is missing nothing is copied, yet the destination path is still
            // returned.
            if (File.Exists(filePath))
            {
                File.Copy(filePath, destFile, true);
            }

            return destFile;
        }

        /// <summary>
        /// 导出图片
        /// </summary>
        /// <param name="imageCollection">图片源集合</param>
        public void SaveImages(IEnumerable<ImageSource> imageCollection)
        {
            if (imageCollection != null)
            {
                // Materialized once so that Any and the loop do not enumerate the source twice.
                var enumerable = imageCollection as ImageSource[] ?? imageCollection.ToArray();
                if (enumerable.Any())
                {
                    var folderDialog = new FolderDialog
                    {
                        Description = Lang.Get("Lang.Export.FolderName")
                    };
                    if (EC.Notification.ShowFolderDialog(folderDialog) == MessageResult.Positive)
                    {
                        // There is no trailing separator, so each file lands in the selected
                        // folder as the localized default name followed by a millisecond
                        // timestamp and its position in the export.
                        var directory = $@"{folderDialog.SelectedPath}\{Lang.Get("Lang.Export.DefaultName")}";
                        var index = 0;
                        // index advances only for BitmapSource items, because the null-conditional
                        // call skips evaluating its argument when the cast yields null. The
                        // millisecond timestamp plus the index keeps names distinct within one
                        // export.
                        foreach (var imageSource in enumerable)
                        {
                            (imageSource as BitmapSource)?.SaveBitmapSourceAsPng(directory + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + index++ + ".png");
                        }
                    }
                }
            }
        }

        public void RaiseImageCapturing()
        {
            ImageCapturing?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
