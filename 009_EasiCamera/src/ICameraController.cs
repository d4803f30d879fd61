using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WPFMediaKit;
using WPFMediaKit.DirectShow.Controls;

namespace EasiCamera
{
    /// <summary>
    /// This wraps a WPFMediaKit VideoCaptureElement. Brightness values are read between
    /// MinBrightness and MaxBrightness and change by DefaultStepBrightness on each plus or minus
    /// step.
    /// </summary>
    public interface ICameraController
    {
        VideoCaptureElement Camera { get; }

        /// <summary>
        /// 当前摄像头截图
        /// </summary>
        BitmapSource CurrentSnap { get; }

        /// <summary>
        /// 当前摄像头状态
        /// </summary>
        bool IsFreeze { get; }

        /// <summary>
        /// 是否完整显示摄像头图像，以及如何拉伸
        /// </summary>
        Stretch Stretch { get; set; }

        /// <summary>
        /// 获取当前亮度， 亮度范围：0-255
        /// </summary>
        double CurrentBrightness { get; }

        /// <summary>
        /// 获取最大亮度
        /// </summary>
        double MaxBrightness { get; }

        /// <summary>
        /// 获取最小亮度
        /// </summary>
        double MinBrightness { get; }

        /// <summary>
        /// 设置或者获取步长
        /// </summary>
        int DefaultStepBrightness { get; set; }

        /// <summary>
        /// 是否使用YUV格式
        /// </summary>
        bool UseYuv { get; set; }

        /// <summary>
        /// 获取点显的当前状态
        /// </summary>
        CameraStatus CurrentStatus { get; }

        /// <summary>
        /// 摄像头是否有视频帧
        /// </summary>
        bool HasVideoFrame { get; set; }


        /// <summary>
        /// 设置或获取当前的放大倍数
        /// </summary>
        int CurrentZoomScale { get; set; }

        /// <summary>
        /// 获取最大放大倍数
        /// </summary>
        int MaxZoomScale { get; set; }

        /// <summary>
        /// 获取最小放大倍数
        /// </summary>
        int MinZoomScale { get; set; }

        /// <summary>
        /// The pan and tilt ranges limit the values accepted by Translate. CurrentPanValue and
        /// CurrentTiltValue hold the last applied position.
        /// </summary>
        CameraControlRangeParameter PanRangeProperty { get; }

        CameraControlRangeParameter TiltRangeProperty { get; }

        int CurrentPanValue { get; }

        int CurrentTiltValue { get; }

        /// <summary>
        /// This resets the camera settings that the members above change.
        /// </summary>
        void ResetCameraParameters();


        /// <summary>
        /// 预览摄像头
        /// </summary>
        void StartPreview(string path, int width, int height, int framerate, bool useYuv);


        /// <summary>
        /// 暂停预览摄像头
        /// </summary>
        void Pause(bool stopPause);

        /// <summary>
        /// 恢复预览摄像头
        /// </summary>
        void Resume();

        /// <summary>
        /// 停止预览
        /// </summary>
        void Stop();

        /// <summary>
        /// 停止预览并设置摄像头Visibility
        /// </summary>
        void Stop(Visibility visibilityOfElement);

        /// <summary>
        /// 重新预览摄像头
        /// </summary>
        void Replay();

        /// <summary>
        /// 切换摄像头为投片模式
        /// </summary>
        void ConnectToPresenter();

        /// <summary>
        /// 点显从截投片模式回到普通实物模式
        /// </summary>
        void LooseConnectToPresenter();

        /// <summary>
        /// 进行截图动画
        /// </summary>
        void ShowCaptureStoryboard();

        /// <summary>
        /// 锁定焦距，抢夺焦距控制权
        /// </summary>
        void LockFocus();

        /// <summary>
        /// 自动对焦
        /// </summary>
        void SetAuto();

        /// <summary>
        /// 设置摄像头焦距从失焦变为聚焦
        /// </summary>
        void SetToAutoFocus();

        /// <summary>
        /// 增加亮度
        /// </summary>
        void BrightnessPlus();


        /// <summary>
        /// 减少亮度
        /// </summary>
        void BrightnessMinus();


        /// <summary>
        /// 自动调整亮度
        /// </summary>
        void BrightnessAuto();

        /// <summary>
        /// 按照倍数放大图片
        /// </summary>
        /// <param name="targetValue"></param>
        void Zoom(int targetValue);

        /// <summary>
        /// 上下左右平移镜头
        /// </summary>
        /// <param name="panValue"></param>
        /// <param name="tiltValue"></param>
        /// <param name="callBackAction"></param>
        void Translate(int panValue, int tiltValue, Action<ValueChangeEventArgs<int>> callBackAction);
    }
}
