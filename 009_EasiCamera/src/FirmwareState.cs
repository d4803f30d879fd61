using System.Collections.Generic;

namespace EasiCamera
{
    /// <summary>
    /// The states follow the update pipeline in order: download, then queue, then flash.
    /// NetworkError is a separate failure state.
    /// </summary>
    public enum FirmwareState
    { 
        Newest, // 最新固件
        Downloading, //正在下载
        Downloaded, // 下载完成
        DownloadFailed, // 下载失败
        Queue, // 排队升级中
        Updating, // 正在升级中
        UpdateFailed, // 升级失败
        NetworkError, // 网络错误
    }
}
