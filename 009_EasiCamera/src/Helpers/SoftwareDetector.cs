/*
 * Finds related installed programs through the registry, where each program's subkey holds a path
 * value naming its install folder. Both lookups first set SubKey on the shared RegistryHelper
 * instance and then read, so they depend on that order, and the last subkey stays set afterwards.
 * The path properties build an exe path, looking first in the folder itself and then in its Main
 * subfolder.
 */
using EasiCamera.Util;
using System.IO;

namespace EasiCamera.Helpers
{
    /// <summary>
    /// 友商软件监测通用基础类
    /// </summary>
    public static class SoftwareDetector
    {
        // 注册表名
        private const string EN3RegKey = @"SOFTWARE\Velsatec\EasiNote";

        private const string JJSRegKey = @"SOFTWARE\Velsatec\EasiAction";

        private const string VkeRegKey = @"SOFTWARE\Velsatec\EasiVke";

        // 应用进程名
        private const string EN3Name = "EasiNote";

        private const string JJSName = "EasiAction";

        private const string VkeName = "EasiVke";

        /// <summary>
        /// EN3.0完整路径获取
        /// </summary>
        public static string En3Path => RetrieveExecutePath(EN3RegKey, EN3Name);

        /// <summary>
        /// EasiAction完整路径获取
        /// </summary>
        public static string JJSPath => RetrieveExecutePath(JJSRegKey, JJSName);

        /// <summary>
        /// VKE完整路径获取
        /// </summary>
        public static string VkePath => RetrieveExecutePath(VkeRegKey, VkeName);

        /// <summary>
        /// 获取EN是否安装
        /// </summary>
        public static bool IsEn3Installed()
        {
            return IsInstalled(EN3RegKey);
        }

        public static bool IsEasiVkeInstalled()
        {
            return IsInstalled(VkeRegKey);
        }

        public static bool IsEasiActionInstalled()
        {
            return IsInstalled(JJSRegKey);
        }

        /// <summary>
        /// 获取EN是否安装
        /// </summary>
        private static bool IsInstalled(string key)
        {
            RegistryHelper.GetInstance().SubKey = key;
            var folder = RegistryHelper.GetInstance().Read("path"); // 存储位置一样
            // A path value that points at a deleted folder reports not installed.
            return !string.IsNullOrEmpty(folder) && Directory.Exists(folder);
        }


        // 安装路径中应该都有EN3文件夹，所以直接取值，很多旧包安装出来路径位置都不对？为什么VKE路径都没有EasiVKE?
        private static string RetrieveExecutePath(string key, string exeName)
        {
            var result = string.Empty;
            RegistryHelper.GetInstance().SubKey = key;
            var folder = RegistryHelper.GetInstance().Read("path"); // 存储位置一样
            // An empty string comes back when there is no path value.
            if (!string.IsNullOrEmpty(folder))
            {
                //3.0老包
                result = Path.Combine(folder, exeName + ".exe");
                //5.0有可能把exe放在main目录中
                if (!File.Exists(result))
                {
                    // This Main path is returned even if that file is missing too, so a non-empty
                    // result does not prove the exe exists.
                    result = Path.Combine(folder, "Main", exeName + ".exe");
                }
            }
            return result;
        }
    }
}
