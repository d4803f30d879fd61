/*
 * Calibration results: zero means success, negative values are general failures and positive
 * values name specific failures.
 */
namespace EasiCamera
{
    public enum CalibrateResult
    {
        UnknownError = -3,
        NoInputPicture = -2,
        NotSupportCalibrate = -1,
        Success = 0,

        CantFindConfig = 1,
        /// <summary>
        /// Members without initializers count up from CantFindConfig = 1, so this is 2 and
        /// ParamsFormatError is 8.
        /// </summary>
        CantFindTemplate, //找不到模版文件
        CantMatchTemplate, //匹配模版失败
        SlopeNotParallel,
        SlopeNotSymmetry,
        CantFindInputPicture,
        CantFindInputTable,
        ParamsFormatError,
    }
}
