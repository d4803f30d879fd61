/*
 * Bindable record of one camera's upload, holding its name, IP, failure tip and UploadState. Each
 * setter passes its backing field by ref to the base SetValue, so views bound to these properties
 * are notified through the NotificationObject base.
 */
using Sytazo.EasiUI.Controls.Explorer;

namespace EasiCamera
{
    public class FtpUploadInfo : NotificationObject
    {
        private string _cameraName;
        private string _ip;
        private string _errorTip;
        /// <summary>
        /// Holds the enum's zero value until UploadState is first set.
        /// </summary>
        private UploadState _uploadState;

        /// <summary>
        /// 摄像头名称
        /// </summary>
        public string CameraName
        {
            get { return _cameraName; }
            set { SetValue(ref _cameraName, value); }
        }
        /// <summary>
        /// IP
        /// </summary>
        public string Ip
        {
            get { return _ip; }
            set { SetValue(ref _ip, value); }
        }
        /// <summary>
        /// 上传失败的提示
        /// </summary>
        public string ErrorTip
        {
            get { return _errorTip; }
            set { SetValue(ref _errorTip, value); }
        }
        /// <summary>
        /// 上传状态
        /// </summary>
        public UploadState UploadState
        {
            get { return _uploadState; }
            set { SetValue(ref _uploadState, value); }
        }
    }
}
