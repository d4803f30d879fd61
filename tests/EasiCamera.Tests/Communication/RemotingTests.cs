using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using EasiCamera.Communication.Remoting;
using Sytazo.Composition;
using Xunit;

namespace EasiCamera.Tests.Communication
{
    /// <summary>
    /// Each endpoint is hosted in an application domain of its own, as in its own program, and
    /// called from this one over the IPC channel.
    /// </summary>
    [Collection("Communication")]
    public class RemotingTests
    {
        private static readonly Fake<IHidComponent> Hid = new Fake<IHidComponent>();
        private static readonly Fake<IGuardian> Guardian = new Fake<IGuardian>();

        private class AnyCameraController : CameraController
        {
        }

        /// <summary>
        /// EasiCamera: the current camera's HID component takes the messages.
        /// </summary>
        private static void HostCamera()
        {
            var controller = new AnyCameraController { HidComponent = Hid.Object };
            Ec.Set(nameof(EC.CameraApi), new Fake<IDeviceService>(new Dictionary<string, object> { ["CurrentCameraController"] = controller }).Object);
            RemotingCameraServer.Start();
        }

        /// <summary>
        /// The guardian: its form is the IGuardian in the container.
        /// </summary>
        private static void HostGuardian()
        {
            Container.Current.Set(() => Guardian.Object);
            RemotingGuardianServer.Start();
        }

        private static string[] CallsIn(AppDomain domain)
        {
            domain.DoCallBack(KeepCalls);
            return (string[])domain.GetData("calls");
        }

        private static void KeepCalls()
        {
            AppDomain.CurrentDomain.SetData("calls", Hid.Calls.Concat(Guardian.Calls).ToArray());
        }

        /// <summary>
        /// Closes this domain's IPC server channels, such as the one that a CommunicationService of
        /// another test opened here for the camera endpoint.
        /// </summary>
        private static void CloseChannels()
        {
            foreach (var channel in ChannelServices.RegisteredChannels.OfType<IpcChannel>())
            {
                ChannelServices.UnregisterChannel(channel);
            }
        }

        private static T Answer<T>(Func<T> call)
        {
            var result = default(T);
            // The server registers its channel on a thread of its own.
            Assert.True(SpinWait.SpinUntil(() =>
            {
                try
                {
                    result = call();
                    return true;
                }
                catch (RemotingException)
                {
                    return false;
                }
            }, 5000));
            return result;
        }

        [Fact]
        public void CameraAndGuardianEndpoints_AnswerAClientInAnotherDomain()
        {
            CloseChannels();
            var easiCamera = AppDomain.CreateDomain("EasiCamera", null, AppDomain.CurrentDomain.SetupInformation);
            var guardian = AppDomain.CreateDomain("Guardian", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                easiCamera.DoCallBack(HostCamera);
                guardian.DoCallBack(HostGuardian);

                Assert.True(Answer(() => RemotingCameraServer.GetObject<RemotingNotifyCamera>().Notify(0x0F16, 0x1FF7, "Key1")));
                Assert.Equal(new[] { "HandleCameraHidMessage 3862 8183 Key1" }, CallsIn(easiCamera));

                var notify = RemotingGuardianServer.GetObject<RemotingNotifyGuardian>();
                Assert.True(Answer(notify.Notify));
                notify.RestartEasiCamera();
                Assert.Equal(new[] { "SetTouchLedOn", "RestartEasiCamera" }, CallsIn(guardian));
            }
            finally
            {
                foreach (var domain in new[] { easiCamera, guardian })
                {
                    domain.DoCallBack(CloseChannels);
                    AppDomain.Unload(domain);
                }
            }
        }
    }
}
