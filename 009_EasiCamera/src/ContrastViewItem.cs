/*
 * Wraps one board slide for the contrast view together with a medal image and the medal's
 * horizontal placement, and raises change notifications for both. Equality and hash code come from
 * the wrapped slide, so two items wrapping the same slide count as the same item in collections
 * and IndexOf lookups.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;
using Sytazo.Paint.Framework;
using EasiCamera.Annotations;

namespace EasiCamera
{
    /// <summary>
    /// 对比视图中的单项内容物
    /// </summary>
    public class ContrastViewItem : INotifyPropertyChanged
    {
        private BitmapSource _medalImageSource;
        /// <summary>
        /// Starts at Right; ContrastViewSession rewrites it so that the items alternate sides.
        /// </summary>
        private HorizontalAlignment _medalHorizontalPosition = HorizontalAlignment.Right;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="slide">后端的Slide</param>
        public ContrastViewItem(Slide slide)
        {
            // Rejects null, so SlideContent is set on every item built by this constructor.
            SlideContent = slide ?? throw new System.ArgumentNullException(nameof(slide));
        }

        /// <summary>
        /// 外部包含的Slide内容
        /// </summary>
        public Slide SlideContent { get; }

        /// <summary>
        /// 奖章图片资源
        /// </summary>
        public BitmapSource MedalImageSource
        {
            get => _medalImageSource;
            set
            {
                // Skips the assignment and the notification when the same image is set again.
                if (object.Equals(_medalImageSource, value)) return;
                _medalImageSource = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 奖章图标的水平位置
        /// </summary>
        public HorizontalAlignment MedalHorizontalPosition
        {
            get => _medalHorizontalPosition;
            set
            {
                if (_medalHorizontalPosition == value) return;
                _medalHorizontalPosition = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 默认选项
        /// </summary>
        public static ContrastViewItem EmptyViewItem { get; set; } = new ContrastViewItem(new Slide());

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            // The index is looked up in the board's current slide list each time ToString runs, so
            // it follows later reordering.
            return $"Slide id:{SlideContent.Id}, Slide index:{EC.BoardApi.Slides.IndexOf(SlideContent)}";
        }

        public override bool Equals(object obj)
        {
            // Returns false for null, for objects of another type, or when this item has no slide;
            // otherwise the slides decide.
            if (!(obj is ContrastViewItem other) || SlideContent == null) return false;
            return SlideContent.Equals(other.SlideContent);
        }

        public override int GetHashCode()
        {
            return SlideContent.GetHashCode();
        }
    }
}
