using System;
using System.Threading.Tasks;

namespace EasiCamera.Util
{
    public static class ThreadUtilities
    {
        /// <summary>
        /// Runs the action on a worker thread and waits at most the timeout; true when it finished
        /// in time. A late action keeps running.
        /// </summary>
        public static bool RunWithTimeout(Action action, TimeSpan timeout)
        {
            return Task.Run(action).Wait(timeout);
        }
    }
}
