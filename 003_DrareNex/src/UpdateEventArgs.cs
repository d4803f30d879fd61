using System;

namespace DrareNex
{
    /// <summary>
    /// One type serves all three events. Progress, from 0 to 1 rounded to 4 places, is set only for
    /// Updating, and Type only for UpdateFinished.
    /// </summary>
    public class UpdateEventArgs : EventArgs
    {
        /// <summary>
        /// 获取或设置升级进度。
        /// </summary>
        public double Progress { get; set; }

        /// <summary>
        /// 获取或设置升级窗口类型。
        /// </summary>
        public UpdateWindowType Type { get; set; }

        /// <summary>
        /// 升级是否为差分，升级成功才有用
        /// </summary>
        public bool IsDeltaUpdate { get; set; }

        /// <summary>
        /// 升级成功才有用
        /// </summary>
        public string AppName { get; set; }
    }
}
