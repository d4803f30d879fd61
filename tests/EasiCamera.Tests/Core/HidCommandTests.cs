/*
 * Checks the byte layout of the fixed HID command frames. Each frame is trimmed as the device
 * echoes it, then read at the same offsets the HID component uses.
 */
using System.Linq;
using EasiCamera.Helpers;
using Xunit;

namespace EasiCamera.Tests.Core
{
    /// <summary>
    /// The camera's MCU echoes a frame without its first byte (HID takes it as the report id); the
    /// HID component reads the command at MainCmdOffset and the state at DataContentOffset.
    /// </summary>
    public class HidCommandTests
    {
        /// <summary>
        /// Dropping byte 0 shifts every index down by one, which MainCmdOffset and
        /// DataContentOffset expect.
        /// </summary>
        private static byte[] AsReceived(byte[] frame) => frame.Skip(1).ToArray();

        [Theory]
        [InlineData(nameof(CommonCommandSet.SetLedLightOn), CommonCommandSet.LedCmd, 1)]
        [InlineData(nameof(CommonCommandSet.SetLedLightOff), CommonCommandSet.LedCmd, 0)]
        [InlineData(nameof(CommonCommandSet.SetTouchLedOn), CommonCommandSet.TouchLedCmd, 1)]
        [InlineData(nameof(CommonCommandSet.SetTouchLedOff), CommonCommandSet.TouchLedCmd, 0)]
        [InlineData(nameof(CommonCommandSet.SetTouchLedFlash), CommonCommandSet.TouchLedCmd, 2)]
        public void SetFrames_CarryCommandAndStateWhereTheyAreRead(string name, int command, int state)
        {
            // The frame field is looked up by name, and nameof in the rows keeps the names checked
            // at compile time.
            var frame = (byte[])typeof(CommonCommandSet).GetField(name).GetValue(null);
            var received = AsReceived(frame);

            // The header is checked on the full frame, before the first byte is dropped.
            Assert.Equal(new byte[] { 0xAA, 0xBB, 0xCC }, frame.Take(3));
            Assert.Equal(command, received[CommonCommandSet.MainCmdOffset]);
            Assert.Equal(state, received[CommonCommandSet.DataContentOffset]);
        }

        [Fact]
        public void QueryFrames_AreHeaderAndCommandOnly()
        {
            // The LED query is just the header and LedCmd, with no state byte.
            Assert.Equal(new byte[] { 0xAA, 0xBB, 0xCC, CommonCommandSet.LedCmd }, CommonCommandSet.GetLEDLight);
            Assert.Equal(CommonCommandSet.MCUVersionCmd, AsReceived(CommonCommandSet.GetMCUVersion)[CommonCommandSet.MainCmdOffset]);
            Assert.Equal(CommonCommandSet.HeartBeatCmd, AsReceived(CommonCommandSet.HeartbeatResponse)[CommonCommandSet.MainCmdOffset]);
        }
    }
}
