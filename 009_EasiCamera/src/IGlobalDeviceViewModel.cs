using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EasiCamera
{
    /// <summary>
    /// AllCameras holds both wired and wireless cameras. Cameras and WirelessCameras are narrower
    /// views of the same set.
    /// </summary>
    public interface IGlobalDeviceViewModel
    {
        /// <summary>
        /// 所有相机，包括 ScrCamera 产生的无线相机
        /// </summary>
        ObservableCollection<GeneralCameraInfo> AllCameras { get; }

        /// <summary>
        /// 所有 ScrCamera 产生的无线相机
        /// </summary>
        ObservableCollection<WirelessCameraInfo> WirelessCameras { get; }

        /// <summary>
        /// 视频预览页面预览元素
        /// </summary>
        PreViewElement MainPreViewElement { get; set; }

        /// <summary>
        /// These are the wired cameras only, as listed by the system.
        /// </summary>
        ObservableCollection<CameraInfo> Cameras { get; }

        /// <summary>
        /// 摄像头支持的分辨率列表
        /// </summary>
        ObservableCollection<CamResolution> Resolutions { get; set; }

        /// <summary>
        /// 当前选择的摄像头，正常使用情况下根据功能模式来决定，固定为两个的情况
        /// </summary>
        ObservableCollection<CameraInfo> SelectedCameras { get; set; }

        /// <summary>
        /// Adding or removing a wireless camera updates both WirelessCameras and AllCameras.
        /// </summary>
        void AddWirelessCamera(WirelessCameraInfo wirelessCameraInfo);

        void RemoveWirelessCamera(WirelessCameraInfo wirelessCameraInfo);

        /// <summary>
        /// 移除有线摄像头
        /// </summary>
        void RemoveWiredCamera(CameraInfo cameraInfo);

        /// <summary>
        /// 无线点显上线是否导致摄像头列表变化
        /// </summary>
        /// <returns></returns>
        bool DeviceListUpdateRasieBySc03();

        /// <summary>
        /// 摄像头列表是否是最新的
        /// </summary>
        /// <param name="cameras"></param>
        /// <returns></returns>
        bool IsDeviceListSync(out IList<CameraInfo> cameras);

        /// <summary>
        /// 切换到当前可用的摄像头，根据排序切换，排除掉指定摄像头
        /// （当离开某一模式时，不要想着一定要切换到主摄像头，与为了摄像头分配合理化，应该按照特定顺序切换）
        /// </summary>
        GeneralCameraInfo SwitchToProperCamera(GeneralCameraInfo excludeInfo = null);

        /// <summary>
        /// 切换到主摄像头或者指定的摄像头， 用于二次截图等特殊情况，切换为主摄像头；其他情况都应该 SwitchToProperCamera
        /// SwitchToCameraOrMainCamera: 期望切换到指定为 info 的摄像头，如果 info 是主摄像头，则切换到 info 所指定的点显
        /// 如果 info 是点显摄像头，并且主摄像头在线。则直接切换到这个点显上，不用切换到主摄像头上面，免得有时候点显被断开了，然后 info 主摄像头接收
        /// </summary>
        void SwitchToCameraOrMainCamera(GeneralCameraInfo info);

        /// <summary>
        /// 切换到主摄像头
        /// </summary>
        GeneralCameraInfo SwitchToMainCamera();


        /// <summary>
        /// When autoSwitchToHangingCamera is true, the current camera may change during the
        /// refresh.
        /// </summary>
        void UpdateDeviceList(bool autoSwitchToHangingCamera = true);

        /// <summary>
        /// 鉴权后调用此函数加载有哪些摄像头(主要是二次截图(任何模式)和 USB 摄像头)
        /// </summary>
        void UpdateResolutionList(GeneralCameraInfo info);

        /// <summary>
        /// OnWirelessCameraAdded raises this event.
        /// </summary>
        event EventHandler<WirelessCameraInfo> WirelessCameraAdded;

        void OnWirelessCameraAdded(WirelessCameraInfo info);

        /// <summary>
        /// This marks the camera that SwitchToMainCamera will choose.
        /// </summary>
        void SetMainCamera(GeneralCameraInfo info);

        /// <summary>
        /// This is true while the active camera is wireless.
        /// </summary>
        bool IsCurrentWirelessCamera { get; }

        /// <summary>
        /// This is set when the SC08 device list changes, and is cleared by the caller after it has
        /// handled the change.
        /// </summary>
        bool IsSc08DeviceChanged { get; set; }
    }
}
