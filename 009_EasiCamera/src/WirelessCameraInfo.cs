using System.Runtime.Serialization;

namespace EasiCamera
{
    /// <summary>
    /// Of the members here, only those marked DataMember are read from the camera's JSON, using the
    /// short keys given. CameraStatus, WifiSignal and Rotation are set in code.
    /// </summary>
    [DataContract]
    public class WirelessCameraInfo : GeneralCameraInfo
    {
        private WirelessCameraStatus _cameraStatus;
        private int _wifiSignal;
        private int _rotation;

        /// <summary>
        /// 摄像头的POST协议版本
        /// </summary>
        [DataMember(Name = "v")]
        public string Version { get; set; }

        /// <summary>
        /// 摄像头 IPCAM 的指令码
        /// </summary>
        [DataMember(Name = "c")]
        public string Command { get; set; }

        /// <summary>  摄像头Ip地址     </summary>
        [DataMember(Name = "ip")]
        public string Ip { get; set; }

        /// <summary> 摄像头 IPCAM  提供的 本地指令端口        </summary>
        [DataMember(Name = "com_port")]
        public int ComPort { get; set; }


        /// <summary>
        /// 摄像头的 RTSP 监听端口
        /// </summary>
        [DataMember(Name = "rtsp_port")]
        public int RtspPort { get; set; }

        /// <summary>
        /// 摄像头的 PN
        /// </summary>
        [DataMember(Name = "pn")]
        public string PnCode { get; set; }

        /// <summary>
        /// 摄像头的  SN
        /// </summary>
        [DataMember(Name = "sn")]
        public string SnCode { get; set; }

        /// <summary>
        /// 摄像头的版本号
        /// </summary>
        [DataMember(Name = "sv")]
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// 代表WIFI模组首次接入的时间 格式UNIX
        /// </summary>
        [DataMember(Name = "first")]
        public string FirstConnected { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember(Name = "name")]
        public string DvName { get; set; }

        /// <summary>
        /// 形如 transfer - >NVR<-transfer 的mac ， 该属性目前无用
        /// </summary>
        [DataMember(Name = "LocalMac")]
        public string CameraMac { get; set; }


        /// <summary>
        /// 摄像头 WIFI模组 的Mac地址
        /// </summary>
        [DataMember(Name = "mac")]
        public string Mac { get; set; }

        /// <summary>
        /// 使用的是UDP 还是 TCP
        /// </summary>
        [DataMember(Name = "rtsp_protocol")]
        public int TransportType { get; set; }

        public WirelessCameraStatus CameraStatus
        {
            get => _cameraStatus;
            set
            {
                // Like WifiSignal and Rotation, this notifies on every assignment, even when the
                // value is the same.
                _cameraStatus = value;
                OnPropertyChanged(nameof(CameraStatus));
            }
        }

        public int WifiSignal
        {
            get => _wifiSignal;
            set
            {
                _wifiSignal = value;
                OnPropertyChanged(nameof(WifiSignal));
            }
        }

        public int Rotation
        {
            get => _rotation;
            set
            {
                _rotation = value;
                // The remainder keeps the sign of the input. For example, 450 becomes 90 and -450
                // becomes -90, so the value stays strictly between -360 and 360.
                _rotation %= 360;
                OnPropertyChanged(nameof(Rotation));
            }
        }
    }
}
