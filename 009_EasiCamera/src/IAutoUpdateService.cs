using System;

namespace EasiCamera
{
    /// <summary>
    /// Checking reports progress through CheckingEventArgs while Check or Update runs. The isAuto
    /// overload tells an automatic check apart from one the user started.
    /// </summary>
    public interface IAutoUpdateService
    {
        event EventHandler<CheckingEventArgs> Checking;

        Version NewVersion { get; set; }


        /// <summary>
        /// 当前是否有可用的新版本
        /// </summary>
        bool HasUpdate { get; }

        /// <summary>
        /// 标志是否已经进行了下载操作
        /// </summary>
        bool IsUpdateReady { get; }

        /// <summary>
        /// 检查是否有可用更新
        /// </summary>
        /// <returns></returns>
        bool Check();

        /// <summary>
        /// 检查是否有可用更新
        /// </summary>
        /// <returns></returns>
        bool Check(bool isAuto);

        /// <summary>
        /// 从效率云获取更新包
        /// </summary>
        void Update();

        /// <summary>
        /// 停止更新
        /// </summary>
        void Stop();
    }
}
