namespace EasiCamera
{
    /// <summary>
    /// Choose one of these two. Uniform keeps the aspect ratio and may crop, while Fill keeps all
    /// of the image and may distort it.
    /// </summary>
    public enum ImageStrech
    {
        /// <summary>
        /// 图片将填充指定的区域。当 Stretch 为 Uniform 时，显示的宽度和高度与图片的源尺寸的高宽比相同。
        /// 因此，如果图片框架的尺寸不成比例，图片将在其中一个维度（高度或宽度）上被修剪裁切，以填充框架。
        /// 图片框架的内容延展度应该是等比的
        /// </summary>
        Uniform,

        /// <summary>
        /// 图片将填充指定的区域。当 Stretch 为 Fill 时，图像的大小扭曲以适应框架的大小。
        /// 和Uniform的区别就是一个会被裁切，这个不会，但是会变形，所以两者选择一个方式
        /// </summary>
        Fill,
    }
}
