using System;

namespace EasiCamera
{
    /// <summary>
    /// 增量实现功能模块
    /// </summary>
    [Flags]
    public enum FunctionModule
    {
        /// <summary>
        /// 无功能
        /// </summary>
        None = 0, 

        /// <summary>
        /// 主界面
        /// </summary>
        MainWindow = 1,

        /// <summary>
        /// 图像增强
        /// </summary>
        ImageEnhance = 16,

        /// <summary>
        /// 实时对比界面
        /// </summary>
        ContrastView = 256,

        /// <summary>
        /// 高拍仪扫描
        /// </summary>
        RichScan = 4096,

        /// <summary>
        /// 合拍扫描
        /// </summary>
        ScanComposition = 65536,

        /// <summary>
        /// 批改文本
        /// </summary>
        CompositionCorrection = 1048576,

        /// <summary>
        /// 批改OCR
        /// </summary>
        OcrCorrection = 16777216,

        /// <summary>
        /// 重新OCR
        /// </summary>
        OcrRepeat = 268435456,
        SlidePreview = 2,
        DeepFreeze = 32,
        WindowCapture = 64,
        HandwritingSubtitle = 128,
        InteractiveEducation = 512,
        Presentation = 1024,
    }
}
