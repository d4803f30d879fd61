/*
 * Answers two hardware questions: whether the MCU found by McuHunter is a generation-7 device, and
 * whether the CPU name read from the registry begins with the IntelUltra prefix.
 */
using System;
using EasiCamera.Annotations;
using Sytazo.Mcu;
using Registry=Microsoft.Win32.Registry;
namespace EasiCamera.Communication
{
    public static class DeviceHelper
    {
        /// <summary>
        /// Intel Core Ultra系列CPU型号的开头，比如Intel(R) Core(TM) Ultra 7 155H
        /// </summary>
        private const string IntelUltra = "Intel(R) Core(TM) Ultra";
        /// <summary>
        /// 该方法用于判断设备是否为带7代单片机的设备
        /// </summary>
        public static bool IsVII()
        {
            return Generation7Helper.IsGeneration7Device(McuHunter.GetOrFindMcu());
        }
        /// <summary>
        /// 该方法用于判断设备是否为Intel Core Ultra处理器
        /// </summary>
        public static bool IsIntelUltra()
        {
            var cpuname = GetCpuName();
            // The prefix must match at the start of the name, for example "Intel(R) Core(TM) Ultra
            // 7 155H". A null or empty name returns false.
            if (!string.IsNullOrEmpty(cpuname) && cpuname.StartsWith(IntelUltra))
            {
                return true;
            }
            return false;
        }

        [CanBeNull]
        public static string GetCpuName()
        {
            // Only processor 0's registry entry is read. Null is returned when the key is missing
            // or when ProcessorNameString is not a string.
            Microsoft.Win32.RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0");
            if (registryKey == null)
            {
                return null;
            }

            return registryKey.GetValue("ProcessorNameString") as string;
        }
    }
}
