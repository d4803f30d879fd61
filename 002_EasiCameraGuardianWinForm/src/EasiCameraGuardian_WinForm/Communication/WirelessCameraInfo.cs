/*
 * Data contract for a wireless camera's details; each property maps to the short key given in its
 * DataMember Name, so, for example, Version is serialized as "v" and RtspPort as "rtsp_port".
 */
using System.Runtime.Serialization;

namespace EasiCameraGuardian_WinForm.Communication
{
    [DataContract]
    public class WirelessCameraInfo
    {
        [DataMember(Name = "v")]
        public string Version { get; set; }

        [DataMember(Name = "c")]
        public string Command { get; set; }

        [DataMember(Name = "ip")]
        public string Ip { get; set; }

        [DataMember(Name = "com_port")]
        public int ComPort { get; set; }

        [DataMember(Name = "rtsp_port")]
        public int RtspPort { get; set; }

        [DataMember(Name = "pn")]
        public string PnCode { get; set; }

        [DataMember(Name = "sn")]
        public string SnCode { get; set; }

        [DataMember(Name = "sv")]
        public string SoftwareVersion { get; set; }

        [DataMember(Name = "first")]
        public string FirstConnected { get; set; }

        [DataMember(Name = "name")]
        public string DvName { get; set; }

        /// <summary>
        /// CameraMac and Mac use separate keys, "LocalMac" and "mac", and are kept as two distinct
        /// values.
        /// </summary>
        [DataMember(Name = "LocalMac")]
        public string CameraMac { get; set; }

        [DataMember(Name = "mac")]
        public string Mac { get; set; }
    }
}
