/*
 * Checks the OS major version first, so Win32FuntionWrapper.DwmIsCompositionEnabled is only called
 * when it is 6 or higher; both must hold for true.
 */
using Sytazo.Windows;
using EasiCamera.Util;
using System;

namespace EasiCamera
{
    public static class EnvironmentHelper
    {
        /// <summary>
        /// 判断DWM是否可用。
        /// 当系统版本在Windows Vista及以上、且DWM合成已经启用时返回 true。
        /// 这样可以避免在没有启用DWM的电脑上执行依赖DWM的代码导致错误。
        /// </summary>
        public static bool IsDisplayDriverOnline()
        {
            return Environment.OSVersion.Version.Major >= 6 && Win32FuntionWrapper.DwmIsCompositionEnabled();
        }
    }
}
