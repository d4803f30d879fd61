/*
 * Builds the fixed 64-byte request frames sent to the MCU. The three frames share bytes 0–6 and
 * 8–9 and differ in byte 7 and byte 10. Bytes 11–62 stay zero, and byte 63 holds a one-byte
 * additive checksum.
 */
using System.Linq;

namespace EasiCamera.Communication
{
    public static class Command
    {
        /// <summary>
        /// 获取整机model的命令
        /// </summary>
        /// <returns></returns>
        public static byte[] GetMachineNameCommand()
        {
            var command = new byte[64];
            command[0] = 0xFC;
            command[1] = 0xA5;
            command[2] = 0x05;
            command[3] = 0x3B;
            command[4] = 0x00;
            command[5] = 0xFB;
            command[6] = 0x34;
            command[7] = 0x0C;
            command[8] = 0x01;
            command[9] = 0x00;
            command[10] = 0x00;
            // The checksum is computed while byte 63 is still zero, so it covers only bytes 0–62.
            // McuUtils accepts the reply to this request only when the reply's byte 7 is 0x0D.
            command[63] = GetCheckSum(command);
            return command;
        }
        /// <summary>
        /// 打开/关闭一网通热点
        /// </summary>
        /// <param name="isOpenHotspot">1打开热点，0关闭热点</param>
        /// <returns></returns>
        public static byte[] OperateAndroidHotspotCommand(bool isOpenHotspot)
        {
            var command = new byte[64];
            command[0] = 0xFC;
            command[1] = 0xA5;
            command[2] = 0x05;
            command[3] = 0x3B;
            command[4] = 0x00;
            command[5] = 0xFB;
            command[6] = 0x34;
            command[7] = 0x04;
            command[8] = 0x01;
            command[9] = 0x00;
            if (isOpenHotspot)
            {
                // Byte 10 carries the on/off flag. McuUtils matches the reply by byte 7 being 0x05
                // and reads its result from the reply's byte 10.
                command[10] = 0x01;
            }
            else
            {
                command[10] = 0x00;
            }
            command[63] = GetCheckSum(command);
            return command;
        }
        /// <summary>
        /// 获取Ap网络信息
        /// </summary>
        /// <returns></returns>
        public static byte[] GetApInfoCommand()
        {
            var command = new byte[64];
            command[0] = 0xFC;
            command[1] = 0xA5;
            command[2] = 0x05;
            command[3] = 0x3B;
            command[4] = 0x00;
            command[5] = 0xFB;
            command[6] = 0x34;
            // McuUtils matches the reply to this request by byte 7 being 0x03, then decodes the
            // text held in bytes 10–63.
            command[7] = 0x02;
            command[8] = 0x01;
            command[9] = 0x00;
            command[10] = 0x00;
            command[63] = GetCheckSum(command);
            return command;
        }
        /// <summary>
        /// 获取校验码
        /// </summary>
        private static byte GetCheckSum(byte[] command)
        {
            // Sums all bytes as an int starting at 0, which is at most 64 × 255 = 16320, so it
            // cannot overflow. It then keeps the low byte; for example, a sum of 300 gives 300 %
            // 256 = 44 (0x2C).
            var number = command.Aggregate(0, (current, b) => current + b);
            return (byte) (number % 256);
        }
    }
}
