/*
 * Holds one prebuilt command frame as a static byte array, and every user of the class reads that
 * same array instance.
 */
namespace EasiCameraGuardian_WinForm
{
    public static class Cmds
    {
        #region 升级相关
        
        public readonly static byte[] SetTouchLedFlash = new byte[]
            {
                0xAA,0xBB,0xCC, // HOST用下载机固件时,需要指令来切换模式--帧头
                0x03, // 长度
                0x02, // CMD 0x02：用于实现下载机设备系统软件复位，等待FLASH IAP
                0x01,
                0x00,
                0x02
            };
        #endregion
    }
}
