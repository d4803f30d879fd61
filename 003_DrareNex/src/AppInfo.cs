using System;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace DrareNex
{
    /// <summary>
    /// The application to update: its name and key from UpdateConfig.xml beside this program (which
    /// travels with it to AppData), its version and install folder from its registry key.
    /// </summary>
    public class AppInfo
    {
        public AppInfo()
        {
            var config = XDocument.Load(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(AppInfo).Assembly.Location), @"UpdateConfig.xml")).Root;
            Key = (string)config.Element(@"Key");
            Name = (string)config.Element(@"Name");
            Version = UpdaterHelper.GetValueFromRegistry(@"Version", Name, @"Velsatec");
            Path = System.IO.Path.GetDirectoryName(UpdaterHelper.GetValueFromRegistry(@"ExePath", Name, @"Velsatec"));
        }

        public string Key { get; }

        public string Name { get; }

        public string Version { get; }

        /// <summary>
        /// The install folder.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Ends every other process named after a program in the install folder, so the folder can be moved.
        /// </summary>
        public void StopProcess()
        {
            var self = Process.GetCurrentProcess().Id;
            var names = System.IO.Directory.GetFiles(Path, @"*.exe").Select(System.IO.Path.GetFileNameWithoutExtension);
            foreach (var process in names.SelectMany(Process.GetProcessesByName).Where(p => p.Id != self))
            {
                try
                {
                    process.Kill();
                    process.WaitForExit();
                }
                catch (Exception e)
                {
                    Logger.LogOut($@"结束进程 {process.ProcessName} 时遇到问题：{e.Message}");
                }
            }
        }
    }
}
