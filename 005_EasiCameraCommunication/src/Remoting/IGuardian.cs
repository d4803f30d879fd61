/*
 * Guardian-side actions: turning the touch LED on and restarting EasiCamera.
 */
namespace EasiCamera.Communication.Remoting
{
    public interface IGuardian
    {
        void SetTouchLedOn();

        /// <summary>
        /// 重启EasiCamera
        /// </summary>
        void RestartEasiCamera();
    }
}
