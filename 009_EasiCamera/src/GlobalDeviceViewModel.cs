/*
 * Keeps the observable camera list in step with the video input devices found by MultimediaUtil,
 * and picks which camera the app switches to. UpdateDeviceList first asks IsDeviceListSync; only
 * when the lists differ does it diff them and tell EC.CameraApi to clear or create a controller
 * for each removed or added camera. SwitchToProperCamera reads the list through
 * EC.CameraApi.DeviceViewModel, prefers the last configured camera, and falls back to a
 * name-pattern choice. UpdateResolutionList refills Resolutions for one camera and sets the main
 * preview's resolution.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using Sytazo.Linq;
using DirectShowLib;
using EasiCamera.Helpers;
using WPFMediaKit.DirectShow.Controls;
using EasiCamera.Server.Protocol;

namespace EasiCamera
{
    public class GlobalDeviceViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 获取连接到本机的摄像机集合
        /// </summary>
        public ObservableCollection<CameraInfo> Cameras { get; set; }

        /// <summary>
        /// 分辨率集合
        /// </summary>
        public ObservableCollection<CamResolution> Resolutions { get; set; } = new ObservableCollection<CamResolution>();

        public ObservableCollection<CameraInfo> SelectedCameras { get; set; } = new ObservableCollection<CameraInfo>();

        /// <summary>
        /// 主界面预览的摄像头信息类
        /// </summary>
        public PreViewElement MainPreViewElement { get; set; }

        public GlobalDeviceViewModel()
        {
            MainPreViewElement = new PreViewElement();
            Cameras = new ObservableCollection<CameraInfo>();
        }

        #region Method
        /// <summary>
        /// 根据最后一次选择的摄像头进行装配
        /// </summary>
        public void SwitchToProperCamera()
        {
            var cameras = EC.CameraApi.DeviceViewModel.Cameras;
            if (cameras.Any())
            {
                CameraInfo defaultCamera = null;

                string lastInitCamName = EC.AppConfig.ConfigData.LastCamera;
                // The previous LastCamera value is copied into OldCamera before any switch, even
                // when it is empty.
                EC.AppConfig.ConfigData.OldCamera = lastInitCamName;
                if (!string.IsNullOrEmpty(lastInitCamName))
                {
                    defaultCamera = cameras.FirstOrDefault(d => d.Name == lastInitCamName);
                }

                if (defaultCamera == null)
                {
                    defaultCamera = cameras[0];

                    // Names such as "SC05" (groups "05" and "") or "sc02-1" (groups "02" and "1",
                    // with '-' as the one optional character) match; a name like "USB Camera" does
                    // not, so the first camera stays the choice.
                    var rex = new Regex("^sc(\\d{0,2}).?(\\d{0,2})$", RegexOptions.IgnoreCase);
                    var velsatecCameras = cameras.Where(x => rex.IsMatch(x.Name));
                    var maybeResult = velsatecCameras as CameraInfo[] ?? velsatecCameras.ToArray();
                    if (maybeResult.Any())
                    {
                        // The pick is the largest match by CameraInfo's own ordering.
                        defaultCamera = (CameraInfo)maybeResult.Max();
                        // When that pick is an sc02 model, the device named exactly "sc02-1" wins
                        // if present; otherwise the largest match is kept.
                        if (defaultCamera.Name.StartsWith("sc02", StringComparison.InvariantCultureIgnoreCase))
                        {
                            defaultCamera = cameras.FirstOrDefault(x =>
                                x.Name.Equals("sc02-1", StringComparison.InvariantCultureIgnoreCase)) ?? defaultCamera;
                        }
                    }
                }

                EC.CameraApi.SwitchCamera(defaultCamera);
                return;
            }
            // With no cameras attached, the switch is made to null.
            EC.CameraApi.SwitchCamera(null);
        }

        /// <summary>
        /// 更新摄像机设备列表
        /// </summary>
        public void UpdateDeviceList()
        {
            // IsDeviceListSync returns false when no device is found, so unplugging every camera
            // still runs the diff and removes all entries.
            if (!IsDeviceListSync())
            {
                var temp = GetCameraDevices();
                var removeDevices = Cameras.Where(c => !temp.Contains(c, new CameraInfoComparer())).ToList();
                var addDevices = temp.Where(c => !Cameras.Contains(c, new CameraInfoComparer())).ToList();
                // A removed camera's controller is cleared before the camera leaves the
                // collection; an added camera is put in the collection first and then gets its
                // controller.
                removeDevices.ForEach(c =>
                {
                    EC.CameraApi.ClearCameraController(c);
                    Cameras.Remove(c);
                });
                addDevices.ForEach(c =>
                {
                    Cameras.Add(c);
                    EC.CameraApi.CreateCameraController(c);
                });
            }
        }

        /// <summary>
        ///     更新分辨率列表，以及主界面预览的分辨率
        /// </summary>
        /// <param name="info">摄像机设备</param>
        public void UpdateResolutionList(CameraInfo info)
        {
            if (info == null)
            {
                // A null camera leaves the previous Resolutions untouched.
                return;
            }

            var defaultResolution = CameraHelper.GetSpecifiedResolutions(info);
            Resolutions.Clear();

            VelsatecCameraType type;
            if (info.IsVelsatecCamera(out type) && type == VelsatecCameraType.SC05)
            {
                // For SC05 cameras, resolutions whose DimensionSum is 2000 or 2240 are dropped
                // before the list is shown.
                defaultResolution.RemoveAll(
                    r => r.DimensionSum() == 2000u || r.DimensionSum() == 2240u);
            }
            defaultResolution.ForEach(d =>
            {
                Resolutions.Add(d);
            });

            // The preview resolution comes from CameraHelper and is not picked from the filtered
            // list above.
            MainPreViewElement.Resolution = CameraHelper.GetCurrentInitResolution(info);
        }
        #endregion

        #region Event

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        //--------------------------------------内部逻辑------------------------
        #region Inner Logic
        /// <summary>
        /// 比较前端维护的摄像机列表与实际系统摄像机列表是否一致
        /// </summary>
        /// <returns>列表一致返回true，反之则否</returns>
        public bool IsDeviceListSync()
        {
            var cameras = GetCameraDevices();
            var cameraInfos = cameras as CameraInfo[] ?? cameras.ToArray();
            // Both directions are checked on DevicePath and Name, so an extra or missing device on
            // either side makes the result false; an empty device list is never in sync.
            return cameraInfos.Any()
                   && cameraInfos.All(d => Cameras.Any(c => c.DevicePath == d.DevicePath && c.Name == d.Name))
                   && Cameras.All(d => cameraInfos.Any(c => c.DevicePath == d.DevicePath && c.Name == d.Name));
        }

        /// <summary>
        /// 是否是因为SC03插拔引起的设备列表不同步
        /// </summary>
        /// <returns>是则返回true，否则返回false</returns>
        public bool DeviceListUpdateRasieBySc03()
        {
            var cameras = GetCameraDevices();
            var comparer = new CameraInfoComparer();
            //是否存在有插入新设备的情形
            if (cameras.Any())
            {
                // True when any newly present or newly missing device is an SC03; with no device
                // attached the result is false, even if the camera that left was an SC03.
                return cameras.Except(Cameras, comparer).Any(c => c.IsSpecificVelsatecCamera(VelsatecCameraType.SC03))
                    || Cameras.Except(cameras, comparer).Any(c => c.IsSpecificVelsatecCamera(VelsatecCameraType.SC03));
            }
            return false;
        }

        /// <summary>
        ///     获取当前插入的摄像机设备列表
        /// </summary>
        private IList<CameraInfo> GetCameraDevices()
        {
            var devices = new List<CameraInfo>();
            var finalCams = MultimediaUtil.PhysicsVideoInputDevices;
            if (finalCams.Any())
            {
                finalCams.ForEach(d =>
                {
                    if (!EC.AppConfig.ConfigData.IsShowBlackboardCamera)
                    {
                        //黑板相机vid=0x1BC7, pid=0x0001, 属于希沃模式, 属于黑板相机
                        if (d.DevicePath.IsSpecificCamera(0x1BC7, 1) && !finalCams.Any(device => device.DevicePath.IsSpecificCamera(0x1BC7, 0x8003)))
                        {
                            return;
                        }
                    }

                    // Each kept device gets a fresh CameraInfo, so callers compare entries with
                    // CameraInfoComparer or by DevicePath and Name, not by reference.
                    devices.Add(new CameraInfo(d));
                });
            }
            return devices;
        }
        #endregion
    }
}
