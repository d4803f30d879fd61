/*
 * Hosts one RemotingNotifyGuardian object on its own named IPC pipe so other processes can ask
 * Guardian to light the touch LED or restart EasiCamera. Start works on a background thread, and
 * any failure is only logged.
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
    /// 创建Guardian的服务，用于震动
    /// </summary>
    public static class RemotingGuardianServer
    {
        public const string RemotingGuardianPort = "60d30fd9-97e9-4874-93cc-c5a4ca1a4b24";
        private static IChannel _channel;
        private static readonly ClientSponsor _sponsor = new ClientSponsor();

        public static void Start()
        {
            new Thread(() =>
            {
                try
                {
                    var guardian = new RemotingNotifyGuardian();
                    // The URI is the type name, which GetObject<RemotingNotifyGuardian> reproduces
                    // when building its proxy.
                    RemotingServices.Marshal(guardian, typeof(RemotingNotifyGuardian).Name);
                    // Lease renewal keeps the published object alive between calls.
                    _sponsor.Register(guardian);
                    _channel = CreateChannel();
                    ChannelServices.RegisterChannel(_channel, false);
                }
                catch (Exception e)
                {
                    Log.Error("Create RemotingGuardianChannel Failed!", e);
                }
            })
            { IsBackground = true }.Start();
        }
        public static T GetObject<T>()
        {
            // No connection is made here; errors appear when the proxy is first used.
            return (T)Activator.GetObject(typeof(T), "ipc://" + RemotingGuardianPort + "/" + typeof(T).Name);
        }
        private static IChannel CreateChannel()
        {
            return new IpcChannel(RemotingGuardianPort);
        }
    }
}
