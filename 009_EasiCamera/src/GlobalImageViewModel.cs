/*
 * Holds the shared image collection and keeps AutoSelectedPicturePathList in step with it by
 * handling Images.CollectionChanged: each added image adds its CompressImagePath, each removed one
 * takes it out, and a Reset clears the list.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace EasiCamera
{
    /// <summary>
    /// 全局图片管理的ViewModel
    /// </summary>
    public class GlobalImageViewModel
    {
        /// <summary>
        /// 初始化Images集合
        /// </summary>
        public GlobalImageViewModel()
        {
            // Only the collection present at construction is watched; a collection assigned later
            // through the Images setter is not.
            Images.CollectionChanged += Images_CollectionChanged;
        }

        public ObservableCollection<ImageModel> Images { get; set; } = new ObservableCollection<ImageModel>();


        /// <summary>
        /// 自动发送的图片路径集合（存储压缩图片路径，手动发送的图片路径不会添加到此集合中）
        /// </summary>
        public ObservableCollection<string> AutoSelectedPicturePathList = new ObservableCollection<string>();

        private void Images_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (ImageModel imageModel in e.NewItems)
                {
                    AutoSelectedPicturePathList.Add(imageModel.CompressImagePath);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                AutoSelectedPicturePathList.Clear();
            }

            if (e.OldItems != null)
            {
                foreach (ImageModel imageModel in e.OldItems)
                {
                    // Remove takes out only the first equal path string, so two images sharing a
                    // compressed path leave one entry after one of them is removed.
                    AutoSelectedPicturePathList.Remove(imageModel.CompressImagePath);
                }
            }
        }
    }
}
