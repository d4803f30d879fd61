using System;
using System.Collections.Generic;

namespace EasiCamera
{
    /// <summary>
    /// Tasks are keyed by ip, so adding the same ip twice targets the same entry. ResultsChanged
    /// maps each ip to its FtpResult.
    /// </summary>
    public interface IFtpService
    { 
        /// <summary>
        /// 开始上传
        /// </summary>
        void StartUpload();

        /// <summary>
        /// 添加 Ftp 上传任务
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="mac"></param>
        void AddFtpTask(string ip, string mac);

        /// <summary>
        /// 清除 Ftp 上传任务
        /// </summary>
        void RemoveFtpTask(string ip);
         
        /// <summary>
        /// 获取or设置上传状态
        /// </summary>
        UploadState UploadState { get; set; }

        /// <summary>
        /// 上传任务开始的时候触发的事件
        /// </summary>
        event EventHandler<FtpUploadInfo> UploadTaskAdded;

        /// <summary>
        /// 上传任务结束触发的时间
        /// </summary>
        event EventHandler<string> UploadTaskRemoved;

        /// <summary>
        /// 上传状态改变事件
        /// </summary>
        event EventHandler<UploadState> UploadStateChanged;

        /// <summary>
        /// 当前上传状态改变事件
        /// </summary>
        event EventHandler<Dictionary<string, FtpResult>> ResultsChanged;
    }
}
