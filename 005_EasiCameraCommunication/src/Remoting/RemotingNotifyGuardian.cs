/*
 * Lets other processes trigger Guardian actions by resolving IGuardian from the composition
 * container on every call and forwarding to it.
 */
using Sytazo.Composition;
using Sytazo.IO;
using System;

namespace EasiCamera.Communication.Remoting
{
    /// <summary>
    /// 模拟RPC
    /// </summary>
    [Serializable]
    public class RemotingNotifyGuardian : MarshalByRefObject
    {
        /// <summary>
        /// 通知Gurdian
        /// </summary>
        /// <returns></returns>
        public bool Notify()
        {
            try
            {
                // Any failure, resolution included, is swallowed unlogged and reported only as
                // false.
                Container.Current.Get<IGuardian>().SetTouchLedOn();
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// 重启EasiCamera
        /// </summary>
        public void RestartEasiCamera()
        {
            try
            {
                // Errors are logged instead, since this method returns nothing.
                Container.Current.Get<IGuardian>().RestartEasiCamera();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
    }
}
