using System;
using Sytazo.Net.Http;
using System.Threading.Tasks;

namespace EasiCamera
{
    /// <summary>
    /// 云资源端对接提供方法
    /// </summary>
    public interface ICloudResourceProvider
    {
        /// <summary>
        /// 获取资源路径
        /// </summary>
        /// <param name="key">资源 key</param>
        /// <param name="relativePath">相对目录</param>
        /// <returns></returns>
        string GetFile(string key, string relativePath);

        /// <summary>
        /// Try 获取资源路径
        /// </summary>
        /// <param name="key">资源key</param>
        /// <param name="resourcePath">返回的资源路径</param>
        /// <param name="resourceDir">返回资源所在目录</param>
        /// <returns></returns>
        bool TryGetResource(string key, out string resourcePath, out string resourceDir);

        /// <summary>
        /// Try 获取资源版本
        /// </summary>
        /// <param name="key">资源 key</param>
        /// <param name="version">返回资源所在版本</param>
        /// <returns></returns>
        bool TryGetVersion(string key, out int version);

        /// <summary>
        /// Try 设置资源的当前版本
        /// </summary>
        /// <param name="key">资源 key</param>
        /// <param name="version">返回资源版本</param>
        /// <returns>成功返回 true 失败返回 false</returns>
        /// <remarks>可能是不存在的资源，也可能时权限问题</remarks>
        bool TrySetVersion(string key, int version);

        /// <summary>
        /// 设置安装资源的固件版本, 固件在安装过程中调用
        /// </summary>
        /// <param name="key"> 资源key</param>
        /// <param name="firmwareVersion">固件版本号</param>
        void SetFirmwareVersion(string key, string firmwareVersion);

        /// <summary>
        /// 获取资源信息
        /// 先检查本地缓存的服务器资源信息，如果没有时间或者信息内容没有获取的话，就请求在线资源
        /// 无网络的情况，如果没有获取到服务器信息，就使用本地安装的信息
        /// </summary>
        /// <param name="key">资源key</param>
        /// <param name="updateType">是否强制更新</param>
        /// <returns>
        ///  资源信息，可以根据资源信息来选择是否更新
        ///  如果没有更新，下载完后也会提示安装
        ///  如果有更新版本，会下载对应的最新的更新版本
        /// </returns>
        Task<ResourceInfo> GetResourceInfoAsync(string key, ResourceUpdateTriggerType updateType = ResourceUpdateTriggerType.Auto);

        /// <summary>
        /// 下载资源，如果下载期间已经存在该资源，则会抛出 ResourceExpiredException ，注意处理这个问题
        /// </summary>
        /// <param name="key">资源key： VelsatecCameraKey.Game</param>
        /// <param name="resourceInfo">资源信息</param>
        /// <param name="progress">下载进度</param>
        /// <param name="completedFunc">更新完成回调委托</param>
        /// <param name="updateTriggerType">资源更新类型，Auto 表示后台自动更新， Manual 表示用户手动更新触发</param>
        /// <param name="resume">"true"表示需要断点续传，"false"表示不需要断点续传</param>
        /// <param name="cancellationTokenSource">取消令牌 GetResourceInfoAsync 多次调用的话就没必要传</param> 
        /// <returns></returns>
        Task DownloadAsync(string key, ResourceInfo resourceInfo, IProgress<DownloadProgress> progress,
            Func<bool, string, Exception, bool> completedFunc, 
            ResourceUpdateTriggerType updateTriggerType = ResourceUpdateTriggerType.Auto,
            System.Threading.CancellationTokenSource cancellationTokenSource = null,
            bool resume = false);

        /// <summary>
        /// 获取安装信息
        /// </summary>
        /// <param name="resourceKey">资源 Key</param>
        /// <param name="installedVersion">已安装的本地版本，如果当前没有安装资源的话，返回 -1</param>
        /// <param name="installedDir">已安装的本地路径</param>
        /// <param name="isLatestVersion">返回是否已经是最新版本了</param>
        /// <param name="firmwareVersion">返回资源包固件版本</param>
        void GetInstallInfo(string resourceKey, out int installedVersion, out string installedDir,
            out bool isLatestVersion, out string firmwareVersion);

        /// <summary>
        /// 获取更新信息
        /// </summary>
        /// <param name="resourceKey">资源 Key</param>
        /// <param name="updateFileName">更新包名称</param>
        /// <param name="updateArgs">如果启动自动安装，则返回安装参数，如果是“否”，则返回空</param>
        /// <param name="forceUpdate">是否需要先退出程序</param>
        void GetUpdateInfo(string resourceKey, out string updateFileName, out string updateArgs,
                                    out int forceUpdate);


        /// <summary>
        /// 获取资源某个版本的安装目录
        /// </summary>
        /// <param name="resourceKey">资源 key</param>
        /// <param name="version">资源版本</param>
        /// <returns>安装目录</returns>
        string GetVersionInstallDir(string resourceKey, int version);
    }
}
