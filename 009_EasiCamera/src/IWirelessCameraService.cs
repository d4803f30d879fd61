/*
 * Manages TCP links to wireless cameras by IP: add a connection, send commands, delete it, and
 * raise events for projection, contrast and discovery.
 */
using System;
using System.Threading.Tasks;

namespace EasiCamera
{
    public interface IWirelessCameraService
    {
        Task AddTcpCommunication(string ip, int port);

        void DeleteTcpCommunication(string ip);

        /// <summary>
        /// 发送控制命令，心跳也通过这个命令发送，不会打开无线摄像头的时候停止
        /// </summary>
        /// <returns></returns>
        bool TrySendCommand(string ip, byte[] cmd, byte[] value = null);

        event EventHandler<string> ProjectSucceed;

        event EventHandler<string> ProjectStopped;

        event EventHandler<string> Disconnected;

        event EventHandler<string> ContrastStartProject;

        event EventHandler<string> ContrastProjectAgain;

        event EventHandler<string> FindWirelessCamera;

        /// <summary>
        /// OnFindWirelessCamera takes a message string and pairs with the FindWirelessCamera event.
        /// </summary>
        void OnFindWirelessCamera(string msg);

        bool CanProject { get; set; }

        bool StartProjecting { get; }

        /// <summary>
        /// These On methods let RTSP and connection changes be reported to the service by IP.
        /// </summary>
        void OnWirelessCameraRtspConnected(string ip);

        void OnWirelessCameraRtspDisconnected(string ip);

        void OnWirelessCameraDisconnected(string ip);
    }
}
