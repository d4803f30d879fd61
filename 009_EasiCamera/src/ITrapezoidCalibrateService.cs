using System.Threading.Tasks;

namespace EasiCamera
{
    /// <summary>
    /// Check CanCalibrate before CalibrateTrapezoid; IsCalibrating is true while calibration is
    /// running. For the meaning of results, see CalibrateResult: a negative value is a general
    /// failure and a positive value is a step failure.
    /// </summary>
    public interface ITrapezoidCalibrateService
    {
        /// <summary>
        /// 梯校检核心函数
        /// </summary>
        Task<CalibrateResult> CalibrateTrapezoid();

        /// <summary>
        /// 判断预览文件是否存在
        /// </summary>
        bool ExistCalibratePreviewFile();

        /// <summary>
        /// 功能检测
        /// </summary>
        bool CanCalibrate();

        /// <summary>
        /// 是否正在梯形矫正
        /// </summary>
        bool IsCalibrating { get; }

        /// <summary>
        /// 调用梯校检核心函数梯形矫正
        /// 参数分辨率要求source是1299*1170
        /// destination为矫正后的图像分辨率与校正后的坐标表格属性有关[效果图]1664*1440的[未生效]4096*3840
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        CalibrateResult RectifyPicture(string source, string destination);

        /// <summary>
        /// 调用梯校核心函数，对图像伸缩到2098*1076
        /// soure输入文件地址（效果位置排序规则，从左到右，从下往上
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        int ResizePicture(string source, string destination);

        /// <summary>
        /// 如果帮助系统上的坐标转换
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="scaleX"></param>
        /// <param name="scaleY"></param>
        /// <param name="originX"></param>
        /// <param name="originY"></param>
        void CalculateCoordinates(int x, int y, double scaleX, double scaleY, out int originX, out int originY);

        /// <summary>
        /// 获取预览坐标表格完整路径
        /// </summary>
        string GetPreviewTablePath();
    }
}
