/*
 * Holds the fixed byte arrays for the camera's wireless command protocol: request and response
 * heads, command headers and their argument bytes. In each header the first four bytes give, low
 * byte first, the count of argument bytes that follow, and the fifth is the MessageType code;
 * SetBitRateCmd starts with 0x02 and pairs with two-byte bitrate args. Every array is one shared
 * instance, so writing into it changes it for later users.
 */
using EasiCamera.Server.Protocol;
using Sytazo.Net;

namespace EasiCamera.Communication
{
    /// <summary>
    /// 定义相机无线通讯协议基类，所有的无线连接相机命令
    /// </summary>
    public class WirelessTcpCmds
    {
        /// <summary>
        /// The heads differ only in the second byte: 0x00 for a request, 0x01 for a response.
        /// </summary>
        public new static readonly byte[] RequestHead = { 0xFE, 0x00 };
        public new static readonly byte[] ResponseHead = { 0xFE, 0x01 };

        /// <summary>
        ///  Heart
        /// </summary>
        public static readonly byte[] HeartBeatCmd = new byte[5];

        /// <summary>  
        ///  设置分辨率
        /// </summary>
        public static readonly byte[] SetResolutionCmd = { 0x01, 0x00, 0x00, 0x00, (byte)MessageType.Resolusion };
        public static readonly byte[] Resolution4KArgs = { 0x01 };
        public static readonly byte[] Resolution1KArgs = { 0x02 };

        /// <summary>  
        ///  设置对焦点
        /// </summary>
        public static readonly byte[] SetFocusPointCmd = { 0x04, 0x00, 0x00, 0x00, (byte)MessageType.FocusPoint };

        /// <summary>  
        ///  设置镜头对焦
        /// </summary>
        public static readonly byte[] SetFocusCmd = { 0x01, 0x00, 0x00, 0x00, (byte)MessageType.Focus };
        public static readonly byte[] FocusArgs = { 0x01 };
        public static readonly byte[] AutoFocusArgs = { 0x00 };

        /// <summary>  
        ///  设置视频方向
        /// </summary>
        public static readonly byte[] RotateCmd = { 0x01, 0x00, 0x00, 0x00, (byte)MessageType.Rotate };
        /// <summary>
        /// Rotation codes are 0x01 clockwise and 0x03 anticlockwise.
        /// </summary>
        public static readonly byte[] RotateClockwiseArgs = { 0x01 };
        public static readonly byte[] RotateAntiClockwiseArgs = { 0x03 };

        /// <summary>
        ///  连接强度
        /// </summary>
        public static readonly byte[] GetSignalStrengthCmd = { 0x01, 0x00, 0x00, 0x00, (byte)MessageType.WifiState, 0x00 };

        /// <summary>
        ///  电池电量
        /// </summary>
        public static readonly byte[] GetBatteryStateCmd = { 0x02, 0x00, 0x00, 0x00, (byte)MessageType.BatteryState, 0x00, 0x00 };

        /// <summary>  
        ///  设置屏幕投射
        /// </summary>
        public static readonly byte[] SetScreenProjectionCmd = { 0x01, 0x00, 0x00, 0x00, (byte)MessageType.ScreenProjection };
        /// <summary>
        /// The type byte in SetScreenProjectionCmd is 7, because ScreenProjection follows
        /// BatteryState = 6 without its own value; BitRate, Zoom and DvState likewise become 8, 9
        /// and 10.
        /// </summary>
        public static readonly byte[] CloseScreenProjectionArgs = { 0x00 };
        public static readonly byte[] OpenScreenProjectionArgs = { 0x01 };

        /// <summary>  
        ///  设置码率
        /// </summary>
        public static readonly byte[] SetBitRateCmd = { 0x02, 0x00, 0x00, 0x00, (byte)MessageType.BitRate };
        /// <summary>
        /// The second byte doubles with the rate: 0x08 for 2M up to 0x40 for 16M.
        /// </summary>
        public static readonly byte[] SetBitRate2MArgs = { 0x00, 0x08 };
        public static readonly byte[] SetBitRate4MArgs = { 0x00, 0x10 };
        public static readonly byte[] SetBitRate8MArgs = { 0x00, 0x20 };
        public static readonly byte[] SetBitRate16MArgs = { 0x00, 0x40 };

        /// <summary>  
        ///  变焦
        /// </summary>
        public static readonly byte[] SetScaleCmd = { 0x01, 0x00, 0x00, 0x00, (byte)MessageType.Zoom };
        /// <summary>
        /// Zoom in is 0x00 and zoom out is 0x01.
        /// </summary>
        public static readonly byte[] ZoomInArgs = { 0x00 };
        public static readonly byte[] ZoomOutArgs = { 0x01 };

        /// <summary>  
        ///  获取 DV状态
        /// </summary>
        public static readonly byte[] GetDvStateCmd = { 0x08, 0x00, 0x00, 0x00, (byte)MessageType.DvState, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// 同步时间
        /// </summary>
        public static readonly byte[] VerifyTimeCmd = { 0x05, 0x00, 0x00, 0x00, 0x0D };

        /// <summary>
        /// 设置显示名称
        /// </summary>
        public static readonly byte[] SetDisplayNameCmd = { 0x0b, };
    }
}
