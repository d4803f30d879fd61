using System;
using Newtonsoft.Json;
using Sytazo.IO;
using EasiCamera;
using EasiCamera.Communication;

namespace EasiCameraGuardian_WinForm.Communication
{
    /// <summary>
    /// Finds the wireless camera through EasiCamera's UDP discovery and keeps a command link to the
    /// first camera that answers, passing on its projection key.
    /// </summary>
    public class CommunicationManager
    {
        private UdpCommunication _udpCommunication;
        private GuardianTcpCommunication _tcpCommunication;

        public event EventHandler ProjectionKeyPressed;

        public void InitializeCommunication()
        {
            StopCommunication();
            UdpCommunication udpCommunication = null;
            // A reply that a stopped discovery still receives is dropped.
            udpCommunication = new UdpCommunication(message =>
            {
                if (udpCommunication == _udpCommunication)
                {
                    ConnectCamera(message);
                }
            });
            _udpCommunication = udpCommunication;
        }

        /// <summary>
        /// Stops the discovery and closes the link, leaving the camera to EasiCamera.
        /// </summary>
        public void StopCommunication()
        {
            _udpCommunication?.DisposeClients();
            _udpCommunication = null;
            _tcpCommunication?.Close();
            _tcpCommunication = null;
        }

        private async void ConnectCamera(string message)
        {
            try
            {
                var info = JsonConvert.DeserializeObject<WirelessCameraInfo>(message);
                // Command 2 is a camera's answer to the discovery.
                if (info.Command != "2" || string.IsNullOrEmpty(info.Ip) || _tcpCommunication != null)
                {
                    return;
                }
                var tcpCommunication = new GuardianTcpCommunication();
                _tcpCommunication = tcpCommunication;
                // A link closed by StopCommunication may still connect later; it is not heard.
                tcpCommunication.ProjectionKeyPressed += (sender, args) =>
                {
                    if (_tcpCommunication == tcpCommunication)
                    {
                        ProjectionKeyPressed?.Invoke(this, args);
                    }
                };
                // A lost camera is looked for again.
                tcpCommunication.Disconnected += (sender, ip) =>
                {
                    if (_tcpCommunication == tcpCommunication)
                    {
                        _tcpCommunication = null;
                    }
                };
                await tcpCommunication.TryStartTcpClientAsync(info.Ip, info.ComPort);
            }
            catch (Exception e)
            {
                Log.Error("Connect wireless camera failed", e);
            }
        }
    }
}
