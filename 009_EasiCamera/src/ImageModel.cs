/*
 * Models one image known to the app. It holds an original file path, a compressed copy's path used
 * for list display, and selection and display flags. The constructor requires both files to exist
 * and records whether a separate compressed file was given. For sources other than video, it also
 * asks ImageOptimization for a reduced copy in the temp folder, stored as UploadToLycheeImagePath.
 * IsSelected raises PropertyChanged only on a real change, so lists can bind to it.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using Sytazo.IO;
using Sytazo.Windows.Media.Imaging;
using EasiCamera.Annotations;

namespace EasiCamera
{
    /// <summary>
    /// 代表一张 Image
    /// </summary>
    public class ImageModel : DependencyObject,INotifyPropertyChanged
    {
        /// <summary>  只要是  文件 被加载后 都可以用于 缩略图显示？   </summary>
        /// <param name="originalImagePath">原始图片地址</param>
        public ImageModel(string originalImagePath, ImageOriginalSource source) : this(originalImagePath, originalImagePath, source)
        {
        }

        /// <summary>缩略图与原始图 分开 压缩图用于 列表显示 ，原始图 用于 切换屏幕显示 ， 做差异化存储 防止出现 列表模式下存储的 是  无损大图  内存居高不下 上传云端是 也为上传 源文件   </summary>
        /// <param name="originalImagePath">原始图地址</param>
        /// <param name="compressImagePath">压缩图地址</param>
        public ImageModel(string originalImagePath, string compressImagePath, ImageOriginalSource source)
        {
            // Throwing here means no model is ever handed out pointing at a missing file. The
            // one-path constructor passes the same path twice, so that file is checked twice.
            if (!File.Exists(originalImagePath))
            {
                throw new FileNotFoundException("Can not find the original image", originalImagePath);
            }
            if (!File.Exists(compressImagePath))
            {
                throw new FileNotFoundException("Can not find the compress image", compressImagePath);
            }
            OriginalImagePath = originalImagePath;
            CompressImagePath = compressImagePath;
            // Example: new ImageModel("a.jpg", source) passes "a.jpg" for both paths, giving
            // false, while a distinct compressed path gives true. String != is an ordinal
            // comparison, so two spellings of one file count as different.
            HasCompressImageCreated = originalImagePath != compressImagePath;
            OriginalSource = source;
            
            try
            {
                // Video-sourced images return here, leaving UploadToLycheeImagePath null.
                if (source == ImageOriginalSource.Video) return;
                // Works from the original image, not the compressed one. A failure is caught and
                // logged below, so construction still succeeds and the property stays null.
                UploadToLycheeImagePath = ImageOptimization.Optimization(originalImagePath, EC.Path.TempFolder, 640, 360, true);
            }
            catch (System.Exception e)
            {
                Log.Error("Create " + UploadToLycheeImagePath + " fail.", e);
            }

        }

        /// <summary> 原始图 来源 ，用于 缩略图 列表  进行 区分资源 便于  上传或点击某张图片时候的 逻辑判断   </summary>
        public ImageOriginalSource OriginalSource { get; }

        public bool HasCompressImageCreated { get; }

        /// <summary>
        /// 原始图片路径
        /// </summary>
        public string OriginalImagePath { get; }

        /// <summary>
        /// 压缩图片路径
        /// </summary>
        public string CompressImagePath { get; }
        /// <summary>
        /// 用于上传到 Lychee 的图片压缩图片路径
        /// </summary>
        public string UploadToLycheeImagePath { get; }
        /// <summary>
        /// Plain auto-properties: unlike IsSelected, changing these raises no notification.
        /// </summary>
        public bool IsSaved { get; set; }
        public bool IsShowed { get; set; }
        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The equality guard keeps repeated sets of the same value from raising
                // PropertyChanged.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Helper for subclasses; CallerMemberName supplies the calling property's name when none
        /// is passed.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
