/*
 * Keeps the application's camera lists in step. Wired cameras come from a DirectShow scan,
 * wireless cameras come from broadcast messages, and AllCameras holds both kinds. Wireless
 * messages arrive through the wireless service's event, are parsed on the UI dispatcher and are
 * handed to AddWirelessCamera. UpdateDeviceList compares a fresh scan against Cameras and adds or
 * removes wired entries. The switching methods pick a camera and RedirectCameraSlide shows it: a
 * wired camera on slide 0, and a wireless camera on its own inserted slide, after any current
 * wireless slide is deleted. SetMainCamera marks the main camera by display name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using Sytazo.IO;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using DirectShowLib;
using EasiCamera.Control.Elements_;
using EasiCamera.Helpers;
using EasiCamera.Util;
using Newtonsoft.Json;
using WPFMediaKit.DirectShow.Controls;

namespace EasiCamera.Business
{
    public class GlobalDeviceViewModel : INotifyPropertyChanged, IGlobalDeviceViewModel
    {
        #region 绑定属性
        /// <summary>
        /// 预览控制类
        /// </summary>
        public PreViewElement MainPreViewElement { get; set; }

        /// <summary>
        /// 设备列表
        /// </summary>
        public ObservableCollection<CameraInfo> Cameras { get; } = new ObservableCollection<CameraInfo>();

        /// <summary>
        /// 无线设备列表
        /// </summary>
        public ObservableCollection<WirelessCameraInfo> WirelessCameras { get; } = new ObservableCollection<WirelessCameraInfo>();

        /// <summary>
        /// 所有摄像头
        /// </summary>
        public ObservableCollection<GeneralCameraInfo> AllCameras { get; } = new ObservableCollection<GeneralCameraInfo>();

        /// <summary>
        /// 分辨率列表
        /// </summary>
        public ObservableCollection<CamResolution> Resolutions { get; set; } = new ObservableCollection<CamResolution>();

        /// <summary>
        /// 选中的摄像头
        /// </summary>
        public ObservableCollection<CameraInfo> SelectedCameras { get; set; } = new ObservableCollection<CameraInfo>();

        #endregion

        /// <summary>
        /// _lockUpdateObject serializes UpdateDeviceList and _lockObject serializes
        /// AddWirelessCamera. Because they are separate locks, a device update and a wireless add
        /// are not serialized against each other.
        /// </summary>
        private object _lockUpdateObject = new object();

        private object _lockObject = new object();

        public GlobalDeviceViewModel()
        {
            MainPreViewElement = new PreViewElement();
            EC.WirelessCameraService.FindWirelessCamera += WirelessCameraServiceOnFindWirelessCamera;
            // Registered in the constructor, so a camera that ends up alone in AllCameras is
            // promoted to main from the first change onward.
            AllCameras.CollectionChanged += AllCameras_CollectionChanged;
        }

        private void AllCameras_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Acts only when exactly one camera remains and it is not yet main. For example,
            // adding the first camera makes it main, and so does removing one of two cameras when
            // the survivor was not main. With two or more cameras nothing changes.
            if (AllCameras.Count == 1 && !AllCameras[0].IsMainCamera)
            {
                SetMainCamera(AllCameras[0]);
            }
        }

        /// <summary>
        /// 处理发现无线设备的消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="msg"></param>
        private void WirelessCameraServiceOnFindWirelessCamera(object sender, string msg)
        {
            // Invoke runs the parse and every collection update on the UI dispatcher, and the
            // raising thread blocks until the work is done.
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    var info = JsonConvert.DeserializeObject<WirelessCameraInfo>(msg);
                    // Only messages with command "2" and a non-empty IP that is not already listed
                    // go further. A repeat from a known IP is dropped here, before
                    // AddWirelessCamera makes its own IP check.
                    if (info.Command == "2" && !string.IsNullOrEmpty(info.Ip) && WirelessCameras.All(x => x.Ip != info.Ip))
                    {
                        if (info.Ip != "192.168.199.1" && !EC.AppConfig.ConfigData.WithoutMac && info.Mac != WlanUtil.GetMac())
                        {
                            return; //当ip不为special ip，并且未设置不用mac地址验证的情况下，mac不相同时，
                                    //终止操作，该条mac信息为其他连接热点的无线设备发出来的广播数据

                        }
                        Log.Info("收到设备消息");
                        // Display name precedence: the fixed IP gets "SC08"; otherwise an empty
                        // DvName falls back to the IP; otherwise DvName is decoded.
                        if (info.Ip == "192.168.199.1")
                        {
                            info.DisplayName = "SC08";
                        }
                        else if (string.IsNullOrEmpty(info.DvName))
                        {
                            info.DisplayName = info.Ip;
                        }
                        else
                        {
                            // DvName is read as hex digit pairs, one byte per pair, and the bytes
                            // are decoded as UTF-16 big-endian. For example, "00410042" gives
                            // bytes 00 41 00 42 and the name "AB". An odd trailing digit is
                            // dropped by the integer halving, and a non-hex pair throws into the
                            // catch below.
                            string hexStr = info.DvName;
                            byte[] bes = Enumerable.Range(0, hexStr.Length / 2).Select(x => Convert.ToByte(hexStr.Substring(x * 2, 2), 16)).ToArray();
                            info.DisplayName = Encoding.BigEndianUnicode.GetString(bes);
                        }
                        info.Resolutions = new ObservableCollection<CamResolution>
                        {
                            ReservedValues.FourKResolution, ReservedValues.OneKResolution
                        };
                        // Every wireless camera found here gets the same two fixed resolutions,
                        // with FourKResolution selected.
                        info.CurrentResolution = ReservedValues.FourKResolution;
                        AddWirelessCamera(info);
                    }
                }
                catch (Exception e)
                {
                    // Any parse or add failure is logged and swallowed, so a malformed broadcast
                    // only loses that one message.
                    Log.Error("解析添加设备失败", e);
                }
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 初始化时，自动切换到有视频设备的摄像头
        /// </summary>
        /// <param name="excludeInfo">不用切换到该摄像头</param>
        public GeneralCameraInfo SwitchToProperCamera(GeneralCameraInfo excludeInfo = null)
        {
            Log.Info("切换到合适的摄像头");
            ObservableCollection<GeneralCameraInfo> infos = new ObservableCollection<GeneralCameraInfo>();
            // When excludeInfo is in AllCameras, a new list without it is built. Otherwise infos
            // refers to AllCameras itself, not to a copy.
            if (excludeInfo != null && AllCameras.Contains(excludeInfo))
            {
                foreach (var info in AllCameras)
                {
                    if (info != excludeInfo)
                    {
                        infos.Add(info);
                    }
                }
            }
            else
            {
                infos = AllCameras;
            }
            GeneralCameraInfo cameraToSwitch = null;
            //有摄像头，切换到可用摄像头
            if (infos.Any())
            {
                // Preference order is the configured custom main camera, then the last used
                // camera, both matched by DisplayName, then the default search below.
                var lastMainCamera = EC.AppConfig.ConfigData.CustomMainCamera;
                var lastCamera = EC.AppConfig.ConfigData.LastCamera;
                // The previous LastCamera is saved as OldCamera before the new choice is made,
                // even if no match is found.
                EC.AppConfig.ConfigData.OldCamera = lastCamera;
                if (!string.IsNullOrEmpty(lastMainCamera))
                {
                    cameraToSwitch = infos.FirstOrDefault(d => d.DisplayName == lastMainCamera);
                }
                if (cameraToSwitch == null && !string.IsNullOrEmpty(lastCamera))
                {
                    cameraToSwitch = infos.FirstOrDefault(d => d.DisplayName == lastCamera);
                }
                if (cameraToSwitch == null)
                {
                    // The first candidate is the default. A matching SC-series wired camera
                    // overrides it, and that search runs over Cameras rather than over infos.
                    cameraToSwitch = infos[0];
                    //寻找seewo摄像头
                    var rex = new Regex(@"^sc[0-2][0-9]$", RegexOptions.IgnoreCase);
                    var velsatecCameras = Cameras.Where(x => rex.IsMatch(x.Name));
                    var velsatecCamerasToArray=velsatecCameras as CameraInfo[] ?? velsatecCameras.ToArray();
                    if (velsatecCamerasToArray.Any())
                    {
                        // Max() picks one match using CameraInfo's default comparer ordering.
                        var velsatecCamera = velsatecCamerasToArray.Max();
                        cameraToSwitch = velsatecCamera;
                        // A chosen sc02 camera is replaced by a camera named exactly "sc02-1" when
                        // one is attached. For example, "SC02" plus an attached "sc02-1" yields
                        // "sc02-1".
                        if (velsatecCamera.Name.StartsWith("sc02", StringComparison.InvariantCultureIgnoreCase))
                        {
                            var sc02OneSixUSeries = Cameras.FirstOrDefault(x => x.Name.Equals("sc02-1", StringComparison.InvariantCultureIgnoreCase));
                            cameraToSwitch = sc02OneSixUSeries ?? velsatecCamera;
                        }
                    }
                }
                RedirectCameraSlide(cameraToSwitch);
            }
            else//没有摄像头就切换回主页摄像头
            {
                // With no candidates the board returns to slide 0, the camera is cleared and the
                // method returns null.
                EC.BoardApi.GoToSlide(0);
                EC.CameraApi.SwitchCamera(null);
            }
            return cameraToSwitch;
        }

        /// <summary>
        /// 切换到指定摄像头
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public void SwitchToCameraOrMainCamera(GeneralCameraInfo info)
        {
            RedirectCameraSlide(info);
        }

        /// <summary>
        /// 强制切换到主摄像头
        /// </summary>
        /// <returns></returns>
        public GeneralCameraInfo SwitchToMainCamera()
        {
            // When no camera is marked main, the first one is promoted and shown. With an empty
            // list the result stays null, and RedirectCameraSlide then clears the camera and goes
            // to slide 0.
            var cameraToSwitch = AllCameras.FirstOrDefault(c => c.IsMainCamera);
            if (cameraToSwitch == null && AllCameras.Any())
            {
                cameraToSwitch = AllCameras.First();
                SetMainCamera(cameraToSwitch);
            }
            RedirectCameraSlide(cameraToSwitch);
            return cameraToSwitch;
        }

        /// <summary>
        /// 依据摄像头，引导摄像头页面
        /// </summary>
        /// <param name="generalCameraInfo"></param>
        private void RedirectCameraSlide(GeneralCameraInfo generalCameraInfo)
        {
            // Any current wireless slide is deleted first, even when switching to that same
            // wireless camera; its slide is then inserted again below.
            TryDeleteCurrentWirelessCameraSlide();
            var wirelessCamera = generalCameraInfo as WirelessCameraInfo;
            if (wirelessCamera != null)
            {
                //无论增加减少，最后前往到摄像头
                int index;
                // The board moves to the inserted slide and the wired camera is released only when
                // the insert succeeds. If it fails, the view is left after the deletion above.
                if (SlideHelper.TryInsertWirelessCameraSlide(wirelessCamera.Ip, out index))
                {
                    EC.BoardApi.GoToSlide(index);
                    EC.CameraApi.SwitchCamera(null);
                }
            }
            else
            {
                // A wired camera is shown on slide 0. A non-null camera that is neither wired nor
                // wireless matches no branch and is ignored.
                var cameraInfo = generalCameraInfo as CameraInfo;
                if (cameraInfo != null)
                {
                    EC.CameraApi.SwitchCamera(cameraInfo);
                    EC.BoardApi.GoToSlide(0);
                }
                else if (generalCameraInfo == null)//没有可用摄像头
                {
                    EC.CameraApi.SwitchCamera(null);
                    EC.BoardApi.GoToSlide(0);
                }
            }
        }

        /// <summary>
        /// 如果当前摄像头为无线摄像头，先删除当前页，再切换摄像头
        /// </summary>
        private void TryDeleteCurrentWirelessCameraSlide()
        {
            if (IsCurrentWirelessCamera)
            {
                // The wireless brush is closed before its slide is deleted. The ?. operator skips
                // the close if no brush is found.
                EC.BoardApi.CurrentSlide.Elements.OfType<WirelessCameraVisualBrush>().FirstOrDefault()?.Close();
                EC.BoardApi.DeleteSlide(EC.BoardApi.CurrentSlide);
            }
        }

        /// <summary>
        /// 更新设备列表
        /// </summary>
        public void UpdateDeviceList(bool autoSwitchToHangingCamera = true)
        {
            //切换设备的时候有时会闪退，加锁调用更新
            lock (_lockUpdateObject)
            {
                // temp receives the fresh scan. IsDeviceListSync returns false for an empty scan,
                // so in that case the diff still runs and removes every wired camera.
                if (!IsDeviceListSync(out var temp))
                {
                    Log.Info($"Update Device List: {temp.Count}");
                    //交集部分皆是无需修改的部分
                    List<CameraInfo> removeList = Cameras.Where(c => !temp.Contains(c, new CameraInfoComparer())).ToList();
                    List<CameraInfo> addList = temp.Where(c => !Cameras.Contains(c, new CameraInfoComparer())).ToList();
                    //temp有列表没有的都是需要添加的，列表有temp没有的都需要删除 (参考差集)
                    //移除设备
                    removeList.ForEach(RemoveWiredCamera);

                    //添加设备
                    addList.ForEach(c =>
                    {
                        // Membership is checked again because addList was computed before any of
                        // these adds ran.
                        if (!Cameras.Contains(c, new CameraInfoComparer()))
                        {
                            Cameras.Add(c);
                            AllCameras.Add(c);
                        }

                        Log.Info("添加展台" + c.Name);

                        //分辨率一定要在添加之前生成，因为在添加的过程中会检测是否联动分辨率
                        UpdateResolutionList(c);
                        //只需要生成控制类
                        EC.CameraApi.CreateCameraController(c);
                    });
                    // A newly plugged hanging camera is shown at once.
                    var hangingCamera = addList.LastOrDefault(c => c.IsHangingCamera());
                    // When several hanging cameras arrive together, only the last one in addList
                    // is shown. Passing false keeps the current view.
                    if (autoSwitchToHangingCamera && hangingCamera != null)
                    {
                        RedirectCameraSlide(hangingCamera);
                    }
                }
            }
        }

        /// <summary>
        /// 移除有线摄像头
        /// </summary>
        public void RemoveWiredCamera(CameraInfo cameraInfo)
        {
            // The controller is cleared before the entry leaves both lists. Removing it from
            // AllCameras can promote a lone remaining camera to main.
            EC.CameraApi.ClearCameraController(cameraInfo);
            Cameras.Remove(cameraInfo);
            Log.Info("移除展台" + cameraInfo.Name);
            AllCameras.Remove(cameraInfo);
        }

        /// <summary>
        /// 添加无线设备
        /// </summary>
        /// <param name="wirelessCameraInfo"></param>
        public void AddWirelessCamera(WirelessCameraInfo wirelessCameraInfo)
        {
            lock (_lockObject)
            {
                // The IP is the identity of a wireless camera. A new IP registers its name, joins
                // both lists, raises the added event, and then opens TCP on port 8008 and an FTP
                // task, in that order.
                if (WirelessCameras.All(x => x.Ip != wirelessCameraInfo.Ip))
                {
                    AddToMacNamePairs(wirelessCameraInfo.CameraMac?.Replace(":", ""), wirelessCameraInfo.DisplayName);
                    WirelessCameras.Add(wirelessCameraInfo);
                    AllCameras.Add(wirelessCameraInfo);
                    Log.Info("添加ip为" + wirelessCameraInfo.Ip + "的无线展台");
                    OnWirelessCameraAdded(wirelessCameraInfo);
                    // The first wireless camera, or one whose name matches the configured custom
                    // main camera, becomes main and is switched to at once.
                    if (WirelessCameras.Count == 1 || wirelessCameraInfo.DisplayName == EC.AppConfig.ConfigData.CustomMainCamera)
                    {
                        SetMainCamera(wirelessCameraInfo);
                        SwitchToMainCamera();
                        EC.BoardApi.RaiseRefreshCameraListBoxSelectedItem();
                    }
                    EC.WirelessCameraService.AddTcpCommunication(wirelessCameraInfo.Ip, 8008);
                    EC.FtpService.AddFtpTask(wirelessCameraInfo.Ip, wirelessCameraInfo.CameraMac);
                }
                //已存在的special ip地址设备，刷新其信息
                else if (wirelessCameraInfo.Ip == "192.168.199.1")
                {
                    // An already-known IP is refreshed only for the fixed address; any other known
                    // IP is ignored.
                    var oldInfo = WirelessCameras.First(x => x.Ip == wirelessCameraInfo.Ip);
                    RefreshWirelessCameraInfo(oldInfo, wirelessCameraInfo);
                }
            }
        }

        /// <summary>
        /// 维护无线摄像头名称
        /// </summary>
        /// <param name="cameraMac"></param>
        /// <param name="displayName"></param>
        private void AddToMacNamePairs(string cameraMac, string displayName)
        {
            // The caller strips colons, so "AA:BB" arrives as "AABB". A null or empty MAC skips
            // the name registration.
            if (string.IsNullOrEmpty(cameraMac))
                return;
            NameObtainer.AddOrModifyMacName(cameraMac, displayName);
        }

        /// <summary>
        /// 刷新已经存在的无线摄像头信息
        /// </summary>
        /// <param name="oldInfo"></param>
        /// <param name="newInfo"></param>
        private void RefreshWirelessCameraInfo(WirelessCameraInfo oldInfo, WirelessCameraInfo newInfo)
        {
            // The existing entry keeps its identity and its DisplayName; only these five fields
            // are copied from the new message.
            oldInfo.ComPort = newInfo.ComPort;
            oldInfo.Resolutions = newInfo.Resolutions;
            oldInfo.PnCode = newInfo.PnCode;
            oldInfo.SnCode = newInfo.SnCode;
            oldInfo.SoftwareVersion = newInfo.SoftwareVersion;
        }

        /// <summary>
        /// 不考虑当前摄像头
        /// </summary>
        /// <param name="wirelessCameraInfo"></param>
        public void RemoveWirelessCamera(WirelessCameraInfo wirelessCameraInfo)
        {
            // Unlike AddWirelessCamera, this takes no lock and leaves the FTP task and the slides
            // untouched. Removing from AllCameras can still promote a lone remaining camera to
            // main.
            WirelessCameras.Remove(wirelessCameraInfo);
            AllCameras.Remove(wirelessCameraInfo);
            EC.WirelessCameraService.DeleteTcpCommunication(wirelessCameraInfo.Ip);
        }

        /// <summary>
        /// 更新分辨率列表
        /// </summary>
        /// <param name="info"></param>
        public void UpdateResolutionList(GeneralCameraInfo info)
        {
            if (info == null)
            {
                return;
            }
            var cameraInfo = info as CameraInfo;
            if (cameraInfo != null)
            {
                // Resolutions is one shared list that is rebuilt for each camera, so after
                // UpdateDeviceList it reflects the last camera processed. Each camera gets its own
                // copy further down.
                var resolutions = CameraHelper.GetSpecifiedResolutions(cameraInfo);
                Resolutions.Clear();
                VelsatecCameraType velsatecCameraType;
                if (cameraInfo.IsVelsatecCamera(out velsatecCameraType) && velsatecCameraType == VelsatecCameraType.SC08_USB)
                {
                    // For an SC08_USB camera, any resolution whose DimensionSum is 2000 or 2240 is
                    // dropped.
                    resolutions.RemoveAll(r => r.DimensionSum() == 2000 || r.DimensionSum() == 2240);
                }
                resolutions.ForEach(d => Resolutions.Add(d));
            }
            else if (info is WirelessCameraInfo)
            {
                Resolutions.Clear();
                Resolutions.Add(ReservedValues.FourKResolution);
                Resolutions.Add(ReservedValues.OneKResolution);
            }
            // When no resolutions were found, info.Resolutions keeps its previous value.
            if (Resolutions.Any())
            {
                info.Resolutions = new ObservableCollection<CamResolution>(Resolutions);
                Log.Info("检测到分辨率并添加成功。");
            }
        }

        /// <summary>
        /// 维护无线设备连接
        /// </summary>
        public event EventHandler<WirelessCameraInfo> WirelessCameraAdded;

        /// <summary>
        /// 维护无线设备连接
        /// </summary>
        /// <param name="info"></param>
        public void OnWirelessCameraAdded(WirelessCameraInfo info)
        {
            WirelessCameraAdded?.Invoke(this, info);
        }

        /// <summary>
        /// 设置指定摄像头为主摄像头
        /// </summary>
        /// <param name="info"></param>
        public void SetMainCamera(GeneralCameraInfo info)
        {
            // Every camera whose DisplayName equals the given one is marked main, and all others
            // are unmarked. With a null info, only cameras whose DisplayName is null would be
            // marked.
            AllCameras.ForEach(c => c.IsMainCamera = (c.DisplayName == info?.DisplayName));
        }

        /// <summary>
        /// 判断当前摄像头是否是无线摄像头
        /// </summary>
        /// <returns></returns>
        public bool IsCurrentWirelessCamera => EC.BoardApi.CurrentSlide
            .Elements.OfType<WirelessCameraVisualBrush>().Any();

        /// <summary>
        /// 设备列表有变化
        /// </summary>
        public bool IsSc08DeviceChanged { get; set; }

        /// <summary>
        /// 设备列表完全同步，比较设备路径与设备名
        /// </summary>
        /// <returns></returns>
        public bool IsDeviceListSync(out IList<CameraInfo> cameras)
        {
            //找到两个集合中有，但不相交的内容，即为不同的
            var devices = cameras = GetCameraDevices();
            // The scan is copied into an array once, so the two-way comparison below does not
            // enumerate the scan again.
            var camerasToArray= devices as CameraInfo[] ?? devices.ToArray();
            // In sync means the scan is non-empty and matches Cameras both ways on DevicePath plus
            // Name. For example, a scan of [A] against a list of [A, B] fails the second test, and
            // an empty scan always returns false.
            return camerasToArray.Any()&&camerasToArray.All(d => Cameras.Any(c => c.DevicePath == d.DevicePath && c.Name == d.Name) ) && Cameras.All(d => camerasToArray.Any(c => c.DevicePath == d.DevicePath && c.Name == d.Name));
        }

        /// <summary>
        /// 设备列表改变 是否是因为SC03的原因
        /// </summary>
        /// <returns></returns>
        public bool DeviceListUpdateRasieBySc03()
        {
            //找到两个集合中有，但不相交的内容，即为不同的
            var devices = GetCameraDevices();
            var comparer = new CameraInfoComparer();
            if (devices.Any())
            {
                // Returns true if an SC03 camera appears among the newly scanned devices or among
                // the listed devices that have gone, under CameraInfoComparer. An empty scan
                // returns false even if SC03 cameras were listed before.
                return
                    devices.Except(Cameras, comparer)
                        .Any(c => c.IsSpecificVelsatecCamera(VelsatecCameraType.SC03)) ||
                    Cameras.Except(devices, comparer)
                        .Any(c => c.IsSpecificVelsatecCamera(VelsatecCameraType.SC03));
            }
            return false;
        }

        /// <summary>
        /// 获取所有Dshow摄像头
        /// </summary>
        /// <returns></returns>
        private IList<CameraInfo> GetCameraDevices()
        {
            List<CameraInfo> devices = new List<CameraInfo>();
            // The device list is read once per scan, and every CameraInfo built below wraps one of
            // these devices.
            DsDevice[] finalCams = MultimediaUtil.PhysicsVideoInputDevices;
            //获得所有摄像头设备
            if (finalCams.Any())
            {
                //添加设备
                finalCams.ForEach(d =>
                {
                    if (!EC.AppConfig.ConfigData.IsShowBlackboardCamera)
                    {
                        // When blackboard cameras are hidden, a device matching
                        // IsSpecificCamera(7119, 1) is skipped unless some device matching (7119,
                        // 32771) is also present. When they are shown, every device is kept.
                        if (!d.DevicePath.IsSpecificCamera(7119, 1) || finalCams.Any((device) => device.DevicePath.IsSpecificCamera(7119, 32771)))
                        {
                            devices.Add(new CameraInfo(d));
                        }
                    }
                    else
                    {
                        devices.Add(new CameraInfo(d));
                    }
                });
            }
            return devices;
        }
    }
}
