/*
 * Holds fixed command frames and integer command codes for talking to a device. Nothing here sends
 * or parses data. Every frame starts with the bytes 0xAA, 0xBB, 0xCC, and the fourth byte is a
 * command code: either one of the named constants below or a literal. Query frames stop after that
 * command byte, while set frames carry more bytes. The arrays are static readonly, so the field
 * always points at the same array but its contents can still be changed, and a caller that writes
 * into one alters it for every later user.
 */
namespace EasiCamera.Helpers
{
    public static class CommonCommandSet
    {
        /// <summary>
        /// Plain index constants with no bounds of their own, so code that indexes a received
        /// buffer with them has to check its length first.
        /// </summary>
        public const int MainCmdOffset = 2;
        public const int DataContentOffset = 6;
        public const int SubCmdOffset = 3;

        /// <summary>
        /// LedCmd, TouchLedCmd, HeartBeatCmd and MCUVersionCmd are also compiled into the fourth
        /// byte of frames below, so changing one of these values changes those frames too.
        /// </summary>
        public const int ButtomCmd = 1;
        public const int LedCmd = 2;
        public const int TouchLedCmd = 3;
        public const int HeartBeatCmd = 4;
        public const int LightingLedNotifyCmd = 5;
        public const int MCUVersionCmd = 6;
        public const int SC08ChangeModeCmd = 9;
        public const int SendMacReplyCmd = 11;
        public const int AiKeyCmd = 13;


        /// <summary>
        /// A query frame: only the prefix and the command byte, with no payload.
        /// </summary>
        public static readonly byte[] GetLEDLight = {
                                                        0xAA, 0xBB, 0xCC, LedCmd
                                                    };

        /// <summary>
        /// The on and off frames agree in their first seven bytes; the eighth byte is 0x01 for on
        /// and 0x00 for off.
        /// </summary>
        public static readonly byte[] SetLedLightOn = {
                                                          0xAA, 0xBB, 0xCC, LedCmd, 0x02, 0x02, 0x00, 0x01
                                                      };

        public static readonly byte[] SetLedLightOff = {
                                                           0xAA, 0xBB, 0xCC, LedCmd, 0x02, 0x02, 0x00, 0x00, 0x00
                                                       };

        /// <summary>
        /// The three touch-LED set frames are identical except for the last byte, which is 0x01,
        /// 0x00 or 0x02 for on, off and flash as their names say.
        /// </summary>
        public static readonly byte[] SetTouchLedOn = {
                                                          0xAA, 0xBB, 0xCC, TouchLedCmd, 0x02, 0x01, 0x00, 0x01
                                                      };

        public static readonly byte[] SetTouchLedOff = {
                                                           0xAA, 0xBB, 0xCC, TouchLedCmd, 0x02, 0x01, 0x00, 0x00
                                                       };

        public static readonly byte[] SetTouchLedFlash = {
                                                             0xAA, 0xBB, 0xCC, TouchLedCmd, 0x02, 0x01, 0x00, 0x02
                                                         };

        public static readonly byte[] GetTouchLedState = {
                                                             0xAA, 0xBB, 0xCC, TouchLedCmd
                                                         };

        public static readonly byte[] GetMCUVersion = {
                                                          0xAA, 0xBB, 0xCC, MCUVersionCmd
                                                      };


        /// <summary>
        /// The heartbeat reply carries HeartBeatCmd followed by a single 0x00.
        /// </summary>
        public static readonly byte[] HeartbeatResponse = {
                                                              0xAA, 0xBB, 0xCC, HeartBeatCmd, 0x00
                                                          };

        /// <summary>
        /// From here on the command byte is written as a literal rather than a named constant.
        /// </summary>
        public static readonly byte[] CalibrateCenterFocus = {
                                                                 0xAA, 0xBB, 0xCC, 0x07, 0x00, 0x02, 0x00
                                                             };

        /// <summary>
        /// The four frames with command 0x08 differ in their fifth byte, which runs from 0x00 to
        /// 0x03 across them.
        /// </summary>
        public static readonly byte[] PrepareCalibrateState = {
                                                                  0xAA, 0xBB, 0xCC, 0x08, 0x00, 0x01, 0x00, 0x00
                                                              };

        public static readonly byte[] CheckCalibrateStateResponse = {
                                                                        0xAA, 0xBB, 0xCC, 0x08, 0x01
                                                                    };

        public static readonly byte[] CalibrateFinish = {
                                                            0xAA, 0xBB, 0xCC, 0x08, 0x02
                                                        };

        public static readonly byte[] CalibrateFinishResponse = {
                                                                    0xAA, 0xBB, 0xCC, 0x08, 0x03
                                                                };

        public static readonly byte[] VerifyTime = {
                                                       0xAA, 0xBB, 0xCC, 0x0A, 0x00, 0x05, 0x00
                                                   };

        /// <summary>
        /// The command byte 0x0B equals SendMacReplyCmd (11) but is written as a literal, so
        /// changing the constant does not change this frame.
        /// </summary>
        public static readonly byte[] SendMac = {
                                                    0xAA, 0xBB, 0xCC, 0x0B, 0x00, 0x06, 0x00
                                                };
    }
}
