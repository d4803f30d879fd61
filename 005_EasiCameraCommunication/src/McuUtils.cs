/*
 * Runs request/reply exchanges with the MCU through McuHunter and keeps each result in static
 * fields. Every public method runs its worker under a 10-second timeout and sets a failure value
 * on timeout before returning. Workers write a 64-byte command built by Command, then read 64-byte
 * frames until one passes a header check and a byte-6/byte-7 check. IsOperatorSuccess must run
 * before GetApState: the AP-state frame may arrive while waiting for the hotspot reply and is then
 * stashed in _tempApState. GetApState sends nothing and only reads.
 */
using System;
using System.Linq;
using System.Text;
using Sytazo.IO;
using Sytazo.Mcu;
using EasiCamera.Util;

namespace EasiCamera.Communication
{
    public static class McuUtils
    {
        /// <summary>
        /// These results are static and shared by all callers, so overlapping calls can overwrite
        /// each other's values.
        /// </summary>
        private static bool _isOneNetMachine;//是否为一网通
        private static bool _isOperatorSuccess;//热点状态切换是否成功
        private static bool _isGetApInfoSuccess;//是否获取AP网络信息成功
        private static ApState _apState; //AP状态，1 打开，0 关闭
        /// <summary>
        /// Set only by IsOperatorSuccessInternal and cleared by GetApStateInternal once it has been
        /// consumed.
        /// </summary>
        private static byte[] _tempApState; //与切换AP状态一起接收回来的AP状态
        private static string _ssid;
        private static string _psw;


        /// <summary>
        /// 获取Ap网络信息
        /// </summary>
        public static (bool result, string ssid, string psw) GetApInfo()
        {
            // On timeout the flag becomes false, but _ssid and _psw still hold whatever an earlier
            // call stored.
            if (ThreadUtilities.RunWithTimeout(GetApInfoInternal, TimeSpan.FromSeconds(10)))
            {
                Log.Info("获取热点信息执行完毕");
            }
            else
            {
                Log.Info("获取热点信息操作超时不返回");
                _isGetApInfoSuccess = false;
            }
            return (_isGetApInfoSuccess, _ssid, _psw);
        }

        private static void GetApInfoInternal()
        {
            //发送获取Ap网络信息的命令
            McuHunter.Write(Command.GetApInfoCommand());
            //接收回复命令
            var bytes = ReadRightResponse(command =>
            {
                if (!IsMessageHeadRight(command) || command[6] != 0x34 || command[7] != 0x03)
                {
                    _isGetApInfoSuccess = false;
                    return false;
                }
                return true;
            }).ToList().GetRange(10,54);
            // The payload is UTF-8 text split on NUL: the first part is the SSID and the second
            // the password. For example, "ab", NUL, "cd", NUL padding gives ssid "ab" and psw
            // "cd".
            var content = Encoding.UTF8.GetString(bytes.ToArray()).Split('\0');
            Log.Info($"获取Ap信息,返回 ssid: {content[0]}");
            _ssid = content[0];
            _psw = content[1];
            _isGetApInfoSuccess = true;
        }

        /// <summary>
        /// 获取Ap状态
        /// </summary>
        public static ApState GetApState()
        {
            if (ThreadUtilities.RunWithTimeout(GetApStateInternal, TimeSpan.FromSeconds(10)))
            {
                Log.Info("获取Ap状态执行完毕");
            }
            else
            {
                Log.Info("获取Ap状态操作超时不返回");
                _apState = ApState.ERROR;
            }
            return _apState;
        }
        private static void GetApStateInternal()
        {
            byte[] response;
            // When IsOperatorSuccessInternal has stashed a frame, that frame is used and no MCU
            // read happens.
            if (_tempApState != null)
            {
                OutputCommandContent(_tempApState, "返回的命令为:");
                response = _tempApState;
            }
            else
            {
                response = ReadRightResponse(command =>
                {
                    //52为Ap状态的十进制数
                    if (!IsMessageHeadRight(command) || command[6] != 0x34 || command[7] != 0x01)
                    {
                        _apState = ApState.ERROR;
                        return false;
                    }
                    return true;
                });
            }

            // Byte 10 chooses the state: 1 is ON, 0 is OFF, 2 is NO. Any other value leaves
            // _apState unchanged, which may be ERROR from a rejected frame or the value from an
            // earlier call.
            if (response[10] == 0x01)
            {
                _apState = ApState.ON;
            }
            if (response[10] == 0x00)
            {
                _apState = ApState.OFF;
            }
            if (response[10] == 0x02)
            {
                _apState = ApState.NO;
            }
            // Cleared so a later call reads a new frame rather than reusing this one.
            _tempApState = null;
        }

        /// <summary>
        /// 打开/关闭热点是否成功
        /// </summary>
        /// <returns>只代表指令是否能成功执行，不代表热点成功开启/关闭</returns>
        public static bool IsOperatorSuccess()
        {
            if (ThreadUtilities.RunWithTimeout(IsOperatorSuccessInternal,TimeSpan.FromSeconds(10)))
            {
                Log.Info($"打开热点执行完毕，结果{_isOperatorSuccess}。（只代表指令是否能成功执行，不代表热点成功开启/关闭）");

            }
            else
            {
                Log.Info("打开热点执行超时不返回");
                _isOperatorSuccess = false;
            }
            return _isOperatorSuccess;
        }
        private static void IsOperatorSuccessInternal()
        {
            McuHunter.Write(Command.OperateAndroidHotspotCommand(true));
            // Reset before reading so a frame stashed in an earlier run is not taken as this run's
            // AP state.
            _tempApState = null;
            var bytes = ReadRightResponse(command =>
            {
                // An AP-state frame (byte 7 is 0x01) is copied aside and rejected, so the loop
                // keeps reading until the hotspot reply (byte 7 is 0x05) arrives.
                if (IsMessageHeadRight(command) && command[6] == 0x34 && command[7] == 0x01)
                {
                    Log.Info("提前收到Ap状态的回复信息");
                    _tempApState = new byte[command.Length];
                    Array.Copy(command, _tempApState, command.Length);
                    return false;
                }
                if (!IsMessageHeadRight(command) || command[6] != 0x34 || command[7] != 0x05)
                {
                    _isOperatorSuccess = false;
                    return false;
                }
                return true;
            });
            // Byte 10 of 1 means success and 0 means failure. Any other value leaves
            // _isOperatorSuccess as it was: false if a frame was rejected in this run, otherwise
            // the previous result.
            if (bytes[10] == 0x01)
            {
                _isOperatorSuccess = true;
            }
            
            if (bytes[10] == 0x00)
            {
                _isOperatorSuccess = false;
            }
        }

        /// <summary>
        /// 检查是否为一网通
        /// </summary>
        public static bool IsOneNetMachine()
        {
            if (ThreadUtilities.RunWithTimeout(IsOneNetMachineInternal, TimeSpan.FromSeconds(10)))
            {
                Log.Info("检测机器是否为一网通，操作完毕");
            }
            else
            {
                Log.Info("检测是否为一网通机器时，MCU超时不返回");
                _isOneNetMachine = false;
            }
            return _isOneNetMachine;
        }
        private static void IsOneNetMachineInternal()
        {
            McuHunter.Write(Command.GetMachineNameCommand());
            var bytes = ReadRightResponse(command =>
            {
                //52 + 13 为机器类型
                if (!IsMessageHeadRight(command) || command[6] != 0x34 || command[7] != 0x0D)
                {
                    _isOneNetMachine = false;
                    return false;
                }
                return true;
            }).ToList().GetRange(10, 54);
            var responseStr = Encoding.UTF8.GetString(bytes.ToArray());
            Log.Info("获取整机Name,返回" + responseStr.Trim());
            // The result comes from a substring test on the decoded payload, so trailing NUL
            // padding does not affect it.
            _isOneNetMachine = responseStr.Contains("CVTM638_1G_320");
            if (_isOneNetMachine)
            {
                Log.Info("该机器为一网通机型");
            }
            else
            {
                Log.Info("该机器不是一网通机型");
            }
        }
        private static byte[] ReadRightResponse(Func<byte[], bool> judge)
        {
            // Reads frames until judge accepts one. There is no retry limit here; only the
            // caller's 10-second timeout bounds the wait. judge may set failure flags as a side
            // effect on each rejected frame.
            McuHunter.Read(64, out var responseBuffer);
            while (!judge(responseBuffer))
            {
                Log.Info("命令格式不正确，读取下一个返回命令");
                McuHunter.Read(64, out responseBuffer);
                OutputCommandContent(responseBuffer, "返回的命令为:");
            }
            Log.Info("命令格式正确");
            return responseBuffer;
        }

        private static bool IsMessageHeadRight(byte[] command)
        {
            // Replies carry 0x84 in byte 2, where the requests from Command carry 0x05; bytes 0–1
            // and 3–5 are the same as in requests.
            var head = new byte[] { 0xFC, 0xA5, 0x84, 0x3B, 0x00, 0xFB };//返回的命令的头
            if (command[0] != head[0] || command[1] != head[1] || command[2] != head[2] || command[3] != head[3] ||
                command[4] != head[4] || command[5] != head[5])
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Hex dump for logs without zero padding, e.g. {0x0A, 0xFF} gives "0xa 0xff ".
        /// </summary>
        private static string ToHexString(this byte[] arr)
        {
            string content = "";
            foreach(var item in arr)
            {
                content = content + "0x" + Convert.ToString(item, 16) + " ";
            }
            return content;
        }

        private static void OutputCommandContent(byte[] content, string description = "返回的命令为:")
        {
            Log.Info(description + content.ToHexString());
        }
    }
}
