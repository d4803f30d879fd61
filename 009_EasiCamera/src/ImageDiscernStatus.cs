/*
 * Recognition stages numbered in steps of ten from ExitSearch at 0, with the two error states in
 * the 90s.
 */
namespace EasiCamera
{
    /// <summary>
    /// 图像智能识别状态
    /// </summary>
    public enum ImageDiscernStatus
    {
        ExitSearch = 0,

        PrepareSearch = 11,

        Search = 21,

        Enhance = 31,

        FinishEnhance = 41,

        Rescan = 51,

        ShowResult = 81,

        FirstError = 91, // 错位识别

        SecondError = 92, // 非粗角识别
    }
}
