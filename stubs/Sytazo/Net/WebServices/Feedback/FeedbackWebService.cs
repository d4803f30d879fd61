// Stand-in for the maker's Sytazo.Net.WebServices.Feedback client of its feedback platform. The platform is
// not here, so this is its small replacement on this machine: each commit is a new folder under
// $TMPDIR/Sytazo/Feedback holding feedback.json (product, version, user, title, content, tags) and copies of
// the attachments.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Sytazo.Net.WebServices.Feedback
{
    public class UserInfo
    {
        public string UserId { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
    }

    public class CustomInfo
    {
    }

    public class FeedbackWebService
    {
        private static readonly string FeedbackFolder = Path.Combine(Path.GetTempPath(), "Sytazo", "Feedback");

        private string _productName;
        private string _displayName;
        private string _version;

        public FeedbackWebService(string url, int appId, string appKey, string appSecret)
        {
        }

        public void Init(string productName, string displayName, string version)
        {
            _productName = productName;
            _displayName = displayName;
            _version = version;
        }

        /// <summary>
        /// Stores the feedback and copies of its attachments in a new folder; an attachment that
        /// can't be read gives false and no folder.
        /// </summary>
        public Task<bool> Commit(UserInfo user, string title, string content, IList<string> attachments, List<string> tags, CustomInfo[] customInfos)
        {
            var folder = Path.Combine(FeedbackFolder, Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(folder);
                foreach (var attachment in attachments)
                {
                    File.Copy(attachment, Path.Combine(folder, Path.GetFileName(attachment)));
                }
                File.WriteAllText(Path.Combine(folder, "feedback.json"), JsonConvert.SerializeObject(new
                {
                    Product = _productName,
                    DisplayName = _displayName,
                    Version = _version,
                    user.UserId,
                    user.Mobile,
                    user.Email,
                    Title = title,
                    Content = content,
                    Tags = tags
                }));
                return Task.FromResult(true);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
                return Task.FromResult(false);
            }
        }
    }
}
