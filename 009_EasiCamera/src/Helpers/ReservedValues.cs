using EasiCamera.Util;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace EasiCamera.Helpers
{
    /// <summary>
    /// 应用程序中使用到的静态信息
    /// </summary>
    public static class ReservedValues
    {
        /// <summary>
        /// 守护进程名称
        /// </summary>
        public const string GuardianName = "EasiCameraGuardian";

        /// <summary>
        /// jpg图片后缀
        /// </summary>
        public const string ImageExt = ".jpg";

        /// <summary>
        /// png图片后缀
        /// </summary>
        public const string PngExt = ".png";

        /// <summary>
        /// 默认新的照片文件名称
        /// </summary>
        public static string DefaultNewJpgImageFileName => $"{DateTime.Now:yyyy-MM-dd_HH-mm-ss}{Guid.NewGuid():N}{ImageExt}";

        /// <summary>
        /// The timestamp has one-second resolution, and the GUID keeps names unique within the same
        /// second.
        /// </summary>
        public static string DefaultNewPngImageFileName => $"{DateTime.Now:yyyy-MM-dd_HH-mm-ss}{Guid.NewGuid():N}{PngExt}";

        #region 摄像头

        /// <summary>
        /// InitResolution and OneKResolution are separate instances with equal sizes.
        /// </summary>
        public static readonly CamResolution InitResolution = new CamResolution
        {
            Width = 1920,
            Height = 1080,
        };

        /// <summary>
        /// 4K分辨率
        /// </summary>
        public static readonly CamResolution FourKResolution = new CamResolution
        {
            Width = 3840,
            Height = 2160,
        };

        public static readonly CamResolution OneKResolution = new CamResolution
        {
            Width = 1920,
            Height = 1080,
        };

        #endregion 摄像头

        #region 图片

        /// <summary>
        /// 图片完整显示在窗体所需的Canvas元素的缩放比
        /// </summary>
        public static readonly double ZoomFactor = 0.14;

        /// <summary>
        /// Each zoom step scales by 1.14.
        /// </summary>
        public static readonly double ZoomStep = 1.0 + ZoomFactor;

        public static readonly Color InitInkColor = Color.FromRgb(255, 16, 0);

        /// <summary>
        /// 缩略图宽度
        /// </summary>
        public const int ThumbWidth = 200;

        /// <summary>
        /// 打开电灯
        /// </summary>
        public const int Sc05LightPoweron = 1;

        /// <summary>
        /// 关闭电灯
        /// </summary>
        public const int Sc05LightPoweroff = 0;

        #endregion 图片

        /// <summary>
        /// Listed from largest to smallest. Only the 1920x1080 entry has a Friendlyname, which is
        /// looked up at type initialisation.
        /// </summary>
        public static readonly IReadOnlyList<CamResolution> Resolutions = new List<CamResolution>
        {
            new CamResolution
            {
                // 3840x2160 and 1920x1080 are 16:9, while 3264x2448 and 2592x1944 are 4:3.
                Width = 3840,
                Height = 2160,
            },
            new CamResolution
            {
                Width = 3264,
                Height = 2448,
            },
            new CamResolution
            {
                Width = 2592,
                Height = 1944,
            },
            new CamResolution
            {
                Friendlyname = Sytazo.Windows.Localization.Lang.Get("Lang.Resolution.Medium"),
                Width = 1920,
                Height = 1080,
            },
        };


        /// <summary>
        /// 设置页面的下载链接
        /// </summary>
        public const string DownloadUrl = "http://product.example/product/EasiCamera";

        /// <summary>
        /// 反馈页面URL
        /// </summary>
        public const string FeedBackUrl = "http://feedback.example/m/feedback?an={0}&id=7&v={1}&hp=0&d={2}";

        /// <summary>
        /// EasiCamera注册表路径
        /// </summary>
        public const string AppRegistrySubKey = @"SOFTWARE\Velsatec\EasiCamera";

        /// <summary>
        /// 可以连接EN新版IPC协议的服务端的最小版本
        /// </summary>
        public const string EnServerNewProtocolAvailableVersion = "2.1.0.32";

        /// <summary>
        /// 可以连接EN新版IPC协议的EasiNote的最小版本
        /// </summary>
        public const string NewProtocolEasiNoteMinVersion = "5.0.15.0";


        #region Slide 相关的

        /// <summary>
        /// 对照页名字
        /// </summary>
        public const string ContrastViewSlideName = "ContrastViewSlide";

        /// <summary>
        /// 特殊页数量
        /// </summary>
        public const int CountOfSpecialSlides = 4;

        /// <summary>
        /// EasiCamera摄像页 页码
        /// </summary>
        public const int CameraSlideIndex = 0;

        /// <summary>
        /// 双视图对照页 页码
        /// </summary>
        public const int ContrastSlideIndex = 1;

        /// <summary>
        /// 构图对照 对照页 页码
        /// </summary>
        public const int CompositionSlideIndex = 2;

        /// <summary>
        /// OCR校正 对照页 页码
        /// </summary>
        public const int OcrCorrectionSlideIndex = 3;

        /// <summary>
        /// 页上限
        /// </summary>
        public const int MaxSlideIndex = 300;

        #endregion


        #region 画布元素相关

        /// <summary>
        /// 内容元素最大放大倍数
        /// </summary>
        public const double ElementMaxScaleRatio = 16.0;

        /// <summary>
        /// 内容元素最小缩小倍数
        /// </summary>
        public const double ElementMinScaleRatio = 0.1;

        #endregion


        /// <summary>
        /// 单张照片的压缩上限
        /// </summary>
        public const int CompressImageMaxWidth = 4000;

        /// <summary>
        /// 单张照片的压缩上限
        /// </summary>
        public const int CompressImageMaxHeight = 2900;

        /// <summary>
        /// Camera调帧率
        /// </summary>
        public const int DefaultFrameRate = 20;

        /// <summary>
        /// 初始画笔粗细
        /// </summary>
        public const double InitInkThickness = 3;

        #region VelsatecNote监测

        /// <summary>
        /// en进程名字
        /// </summary>
        public const string EasiNoteProc = "EasiNote";
       
        /// <summary>
        /// V3.0服务端
        /// </summary>
        public const string EasinoteServer3_0Proc = "EasiNoteServer";

        /// <summary>
        /// V3.5(??5.0?)服务端 exe进程名
        /// </summary>
        public const string EasinoteServerProc = "swenserver";

        #endregion



        #region 摄像头USB相关信息

        /// <summary>
        /// Several devices share a VID, so a device is identified by its VID together with its PID.
        /// </summary>
        public const int Velsatec08CameraVid = 0x1FF7;
        public const int Velsatec08CameraPid = 0x0F4E;
        //08相机（带指示灯的新标准相机）
        public const int Velsatec08CameraPid1 = 0x0F64; 


        public const int Velsatec07CameraVid = 0x1FF7;
        public const int Velsatec07CameraPid = 0x0F18;

        // v2
        public const int Velsatec07CameraPid1 = 0x0F6E;

        /// <summary>
        /// 快速视频展示台E款 vid
        /// </summary>
        public const int Velsatec07ECameraVid = 0x1FF7;

        /// <summary>
        /// 快速视频展示台E款 pid
        /// </summary>
        public const int Velsatec07ECameraPid = 0x0F56;

        /// <summary>
        /// 快速视频展示台F款 vid
        /// </summary>
        public const int Velsatec07FCameraVid = 0x1FF7;

        /// <summary>
        /// 快速视频展示台F款
        /// </summary>
        public const int Velsatec07FCameraPid = 0x0F59;

        /// <summary>
        /// 07F 相机的PID2，要改208摄像头USB标签为相机
        /// </summary>
        public const int Velsatec07FCameraPid1 = 0x0F63;

        /// <summary>
        /// 快速视频展示台 SC13 Vid
        /// </summary>
        public const int Velsatec13CameraVid = 0x1FF7;

        /// <summary>
        /// 快速视频展示台 SC13 Pid
        /// </summary>
        public const int Velsatec13CameraPid = 0x0F6F;

        /// <summary>
        /// These devices use a different VID from the 0x1FF7 group.
        /// </summary>
        public const int Velsatec05CameraVid = 0x1BCF;
        public const int Velsatec05CameraPid = 0x2289;

        public const int Velsatec03VId = 0x1FF7; //oproc
        public const int Velsatec03PId = 0x0F16; //oproc

        public const int Velsatec03CameraVId = 0x15AA; //02_03 camera
        public const int Velsatec03CameraPId = 0x1555; //02_03 camera


        public const int Velsatec03CVId = 0x1FF7; //双摄
        public const int Velsatec03CPId = 0x0F05; //双摄

        public const int Velsatec06VId = 0x1FF7;//s06camera
        public const int Velsatec06PId = 0x0F51; //s06camera

        public const int Velsatec02_2CameraVId = 0x1BCF;
        public const int Velsatec02_2CameraPId = 0x8003;

        public const int Velsatec01CameraVId = 0x1BCF;
        public const int Velsatec01CameraPId = 0x1001;

        public const int F2CameraVId = 0x0bda; //瑞芯微摄像头
        public const int F2CameraPId = 0x5876;

        public const int F3CameraVId = 0x1BCF; //紫光摄像头(oppo以前出货摄像头)
        public const int F3CameraPId = 0x2650;

        public const int F6CameraVId = 0x1FF7;
        public const int F6CameraPId = 0x0508; //旧相机标准 windows10上无线下单的摄像头PID
        public const int F6CameraPId1 = 0x0520; // 新相机标准 windows10上无线下单的摄像头PID

        public const int F6F98CameraVId = 0x1FF7;
        public const int F6F98CameraPId1 = 0x051A; // F98 会议摄像头 pid
        public const int F6F98CameraPId2 = 0x051B; // F98 会议摄像头 pid

        /// <summary>
        /// sc15 的VID
        /// </summary>
        public const int Sc15CameraVId = 0x1BCF;

        /// <summary>
        /// sc15 的PID 
        /// </summary>
        public const int Sc15CameraPId = 0x0002;

        /// <summary>
        /// SC20
        /// </summary>
        public const int Sc20CameraVId = 0x1FF7;

        /// <summary>
        /// SC20
        /// </summary>
        public const int Sc20CameraPId = 0x0509;

        /// <summary>
        /// SC20星辰
        /// </summary>
        public const int Sc20CameraPId1 = 0x0500;

        /// <summary>
        /// SC31 
        /// </summary>
        public const int Sc31CameraVId = 0x1FF7;

        /// <summary>
        /// SC31 
        /// </summary>
        public const int Sc31CameraPId = 0x0F65;


        #endregion 08摄像头USB相关信息

        #region 遥控器相关信息

        /// <summary>
        /// 拍照按键
        /// </summary>
        public const int CaptureImageKey = 1;

        /// <summary>
        /// 逆时针旋转按键
        /// </summary>
        public const int RotateCounterClockWiseKey = 2;

        /// <summary>
        /// 启动EasiCamera
        /// </summary>
        public const int StartEasiCameraKey = 3;

        /// <summary>
        /// 缩小相机视图
        /// </summary>
        public const int ZoomOutKey = 4;

        /// <summary>
        /// 放大相机视图
        /// </summary>
        public const int ZoomInKey = 5;

        /// <summary>
        /// 摄像头能力描述配置文件
        /// </summary>
        public const string CapableConfigFile = "VelsatecCamConfig.config";

        #endregion
    }
}
