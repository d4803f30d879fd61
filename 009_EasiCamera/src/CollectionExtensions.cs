using System.Collections.ObjectModel;
using System.Linq;

namespace EasiCamera
{
    /// <summary>
    /// 集合提供重载的拓展方法类
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// 判断集合是否包含与<paramref name="model"/>Ui中路径相同的ImageElement
        /// </summary>
        /// <param name="collection">集合</param>
        /// <param name="model">图片模型</param>
        public static bool ContainImageModel(this ObservableCollection<ImageModel> collection, ImageModel model)
        {
            //Ui中图片路径是压缩图片路径，故判断压缩图片路径
            return collection != null && model != null &&
                collection.Any(d => d.CompressImagePath == model.CompressImagePath);
        }
    }
}
