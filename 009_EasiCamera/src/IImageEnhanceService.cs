namespace EasiCamera
{
    /// <summary>
    /// DetectInterval and DetectTolerance control how often frames are sampled and how much change
    /// still counts as a stable image.
    /// </summary>
    public interface IImageEnhanceService
    {
        /// <summary>
        /// 检测间隔
        /// </summary>
        int DetectInterval { get; set; }

        /// <summary>
        /// 图像稳定容忍度
        /// </summary>
        int DetectTolerance { get; set; }

        /// <summary>
        /// 启动图像增强
        /// </summary>
        /// <param name="types">
        /// 图像增强模式
        /// => 参数说明：需要加强的图像类型，可以同时激活多个类型的检测，比如当前环境适合【原图】和【纸张】同时检测的
        /// </param>
        void Start(EnhanceImageType types);

        /// <summary>
        /// 增强图片
        /// </summary>
        void ImageFullEnhance(string inputImagePath);
 
        /// <summary>
        /// 停止图像增强
        /// </summary>
        void Stop();

        /// <summary>
        /// 在启动函数中selectedImageTypes参数说明：需要加强的图像类型，可以同时激活多个类型的检测，比如当前环境适合【原图】和【纸张】同时检测的
        /// </summary>
        EnhanceImageType CurrentEnhanceImageTypes { get; }

        /// <summary>
        /// This is true between Start and Stop.
        /// </summary>
        bool IsEnhanceRunning { get; }
    }
}
