/*
 * Publishes a set of image files to the Lychee sharing service and returns the share link through
 * an out parameter. The public overload builds the share metadata from the first file and the
 * user's account, then hands everything to the private overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Sytazo.Windows.Localization;
using Sytazo.WebService;
using Sytazo.WebService.Lychee;
using EasiCamera.Helpers;
using EasiCamera.Util;

namespace EasiCamera.Business
{
    public class ShareService : IShareService
    {
        #region 属性
        /// <summary>
        /// 缓存的二维码图片
        /// </summary>
        public string CacheQrCodeImagePath { get; set; }

        #endregion

        public bool Publish(List<string> files, CancellationToken cancellationToken, out string url)
        {
            // An empty list returns false with an empty url, without calling the service.
            if (files.Any())
            {
                // Scale is the first image's width divided by its height; for a 1920 × 1080 image
                // it is about 1.78.
                var image = ImageHelper.BitmapImageFromFile(files[0]);
                var info = new PublicInfo
                {
                    Scale = (double)image.Width / image.Height,
                    Author = Environment.UserName,
                    Title = Lang.Get("Lang.EasiCamera.FolderTips")
                };
                return this.Publish(files, info, cancellationToken, out url);
            }

            url = string.Empty;
            return false;
        }

        /// <summary>
        /// 根据info生成友链，并返回该接口判断生成状态
        /// </summary>
        /// <param name="files"></param>
        /// <param name="info"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        private bool Publish(IList<string> files, PublicInfo info, CancellationToken cancellationToken, out string url)
        {
            // Creates a new service client for each call, using a fixed endpoint and fixed
            // credentials, and copies the three metadata fields into a new PublicInfo.
            var service = new LycheeService("http://share.example", "YOUR_APP_ID", "YOUR_UPLOAD_KEY");
            return service.Publish(files, new PublicInfo
            {
                Author = info.Author,
                Title = info.Title,
                Scale = info.Scale
            }, cancellationToken, out url);
        }
    }
}
