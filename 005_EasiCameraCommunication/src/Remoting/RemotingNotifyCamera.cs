/*
 * Receives HID messages from another process and forwards them to the current camera controller's
 * HID component, but only for the first 25 seconds after this object is created. After that, a
 * timer clears the flag for good.
 */
using System;

namespace EasiCamera.Communication.Remoting
{
    /// <summary>
    /// 模拟RPC
    /// </summary>
    [Serializable]
    public class RemotingNotifyCamera : MarshalByRefObject
    {

        private System.Timers.Timer _timer;
        private bool _needNotify = true;
        public RemotingNotifyCamera()
        {
            // 1000 * 25 = 25000 ms; the handler stops the timer, so it acts once.
            _timer = new System.Timers.Timer(1000 * 25);
            _timer.Elapsed += TimerOnTick;
            _timer.Start();
        }
        private void TimerOnTick(object sender, EventArgs e)
        {
            this._needNotify = false;
            _timer.Stop();
        }


        /// <summary>
        /// 通知EasiCamera
        /// </summary>
        /// <param name="pid">产品编号</param>
        /// <param name="vid">厂商编号</param>
        /// <param name="message">事件信息</param>
        /// <returns></returns>
        public bool Notify(int pid, int vid, string message)
        {
            try
            {
                // Once the window has closed, messages are dropped yet true is still returned;
                // false only means forwarding threw.
                if (_needNotify)
                {
                    System.Console.WriteLine("HandleCameraHidMessage");
                    ((ICameraService)EC.CameraApi).CurrentCameraController.HidComponent.HandleCameraHidMessage(pid, vid, message);
                }
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
