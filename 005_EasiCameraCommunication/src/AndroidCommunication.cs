/*
 * Brings up the hotspot through the MCU and returns its name and password. It finds the MCU,
 * checks the machine model, sends the open-hotspot command, reads the AP state and, only when that
 * state is ON, queries the network info. Any failed step yields (null, null). The McuUtils calls
 * must run in this order, because the AP-state reply can arrive during the open-hotspot step and
 * is stashed there for GetApState.
 */
using System.Threading.Tasks;
using Sytazo.IO;
using Sytazo.Mcu;
using EasiCamera.Util;

namespace EasiCamera.Communication
{
    public static class AndroidCommunication
    {
        /// <summary>
        /// The method has no await, so the whole sequence runs synchronously on the caller's thread
        /// and the returned task is already complete. Each McuUtils step can block for up to its
        /// own 10-second limit.
        /// </summary>
        public static async Task<(string ssid, string psw)> GetApInfo()
        {
            Log.Info("开始查找MUC");
            if (!McuHunter.FindMcu())
            {
                Log.Info("没有找到MCU，程序退出");
                return (null, null);
            }
            Log.Info("找到MCU");

            Log.Info("检查是否为一网通");
            if (!McuUtils.IsOneNetMachine())
            {
                return (null, null);
            }
            Log.Info("开始打开热点");
            if (!McuUtils.IsOperatorSuccess())
            {
                return (null, null);
            }


            Log.Info("开始接收Ap状态的回复");
            var apState = McuUtils.GetApState();
            Log.Info("返回的AP状态为" + apState);
            if (apState == ApState.ON)
            {
                Log.Info("开始获取AP网络信息");
                var (result, ssid, psw) = McuUtils.GetApInfo();
                if (!result)
                {
                    Log.Info("获取AP网络信息失败");
                    return (null, null);
                }
                Log.Info($"名称: {ssid}");
                return (ssid, psw);
            } 
            else
            {
                return (null, null);
               
            }
        }
    }
}
