using System.Diagnostics;

namespace EasiCamera.Util
{
    /// <summary>
    /// Looks up running processes.
    /// </summary>
    public class ProcessHelper
    {
        private static readonly ProcessHelper Instance = new ProcessHelper();

        public static ProcessHelper GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Starts the program or document at this path.
        /// </summary>
        public static void StartProcess(string path)
        {
            Process.Start(path);
        }

        /// <summary>
        /// Whether a process with this name (no ".exe") runs.
        /// </summary>
        public bool IsProcessesExist(string processName)
        {
            return Process.GetProcessesByName(processName).Length > 0;
        }
    }
}
