/*
 * Hosts one RemotingNotifyCamera object on a named IPC channel so other processes can pass camera
 * HID messages into this one. Start does the setup on a background thread and returns at once.
 * Failures are only logged.
 */
using Sytazo.IO;
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Lifetime;
using System.Threading;

namespace EasiCamera.Communication.Remoting
{
    /// <summary>
    /// 创建相机到视图端的服务，用于HID指示灯的同步
    /// </summary>
    public static class RemotingCameraServer
    {
        public const string RemotingCameraPort = "e3950283-80cf-4a97-a569-e6110b6e9b82";
        private static IChannel _channel;
        private static readonly ClientSponsor _sponsor = new ClientSponsor();

        public static void Start()
        {
            new Thread(() =>
            {
                try
                {
                    var notifyCamera = new RemotingNotifyCamera();
                    // Published under its type name, the same URI GetObject<RemotingNotifyCamera>
                    // builds.
                    RemotingServices.Marshal(notifyCamera, typeof(RemotingNotifyCamera).Name);
                    // The sponsor renews the object's lease so it stays reachable while idle.
                    _sponsor.Register(notifyCamera);
                    _channel = CreateChannel();
                    ChannelServices.RegisterChannel(_channel, false);
                }
                catch (Exception e)
                {
                    Log.Error("Create RemotingCameraChannel Failed!", e);
                }
            })
            { IsBackground = true }.Start();
        }
        public static T GetObject<T>()
        {
            // Only builds a proxy; an absent server surfaces as an exception on the first member
            // call.
            return (T)Activator.GetObject(typeof(T), "ipc://" + RemotingCameraPort + "/" + typeof(T).Name);
        }
        private static IChannel CreateChannel()
        {
            return new IpcChannel(RemotingCameraPort);
        }
    }
}
