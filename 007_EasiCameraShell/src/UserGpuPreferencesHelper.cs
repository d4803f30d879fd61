/*
 * Keeps a per-user DirectX GPU preference value for the running executable, stored under a value
 * named by the executable path. It first prunes such values left behind for executables that no
 * longer exist.
 */
using System;
using System.IO;
using Sytazo.IO;
using Microsoft.Win32;

namespace EasiCamera.Shell
{
    internal static class UserGpuPreferencesHelper
    {
        private const string UserGpuPreferences = "Software\\Microsoft\\DirectX\\UserGpuPreferences";
        private const string GpuPreferenceMinimumPower = "GpuPreference=1;";

        /// <summary>
        /// 检查并写入低功耗 GPU 偏好，写入成功后需要重启时返回 false
        /// </summary>
        public static bool CheckRegistryForGpuPreferences(string exePath)
        {
            RemoveUnusableRegistry();
            Log.Info("当前执行路径：" + exePath);
            // The stored value must match the constant exactly; any other text, or no value at
            // all, triggers a write. A failed write falls through and returns true, the same as an
            // existing match.
            if (RegistryScripts.Read64(RegistryHive.CurrentUser, UserGpuPreferences, exePath) != GpuPreferenceMinimumPower)
            {
                Log.Info("UserGpuPreferences 没有写入！");
                if (RegistryScripts.Write64(RegistryHive.CurrentUser, UserGpuPreferences, exePath, GpuPreferenceMinimumPower))
                {
                    Log.Info("UserGpuPreferences 写入成功！需要重启！");
                    return false;
                }
                Log.Info("UserGpuPreferences 写入失败");
            }
            else
            {
                Log.Info("UserGpuPreferences 已经写入！");
            }
            return true;
        }

        private static void RemoveUnusableRegistry()
        {
            try
            {
                // OpenSubKey returns null when the key does not exist, and the resulting exception
                // is caught and logged, so cleanup problems never stop the preference check.
                foreach (var valueName in RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64).OpenSubKey(UserGpuPreferences).GetValueNames())
                {
                    RemoveKey(valueName);
                }
            }
            catch (Exception ex)
            {
                Log.Error("RemoveUnusableRegistry Fail.", ex);
            }
        }

        private static void RemoveKey(string valueName)
        {
            try
            {
                // Only value names that contain the fixed marker text and point to a missing file
                // are deleted. Each deletion has its own try, so one failure does not stop the
                // rest.
                if (valueName.Contains("EasiCamera") && !File.Exists(valueName))
                {
                    RegistryScripts.Delete(RegistryHive.CurrentUser, UserGpuPreferences, valueName);
                }
            }
            catch (Exception ex)
            {
                Log.Error("RemoveKey Fail.", ex);
            }
        }
    }
}
