// Stand-in for the maker's Sytazo.Net.WebServices.Feedback client of its feedback platform, which
// is not here: nothing is sent, and a commit reports that it did not succeed.
using System.Collections.Generic;
using System.Threading.Tasks;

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
        public FeedbackWebService(string url, int appId, string appKey, string appSecret)
        {
        }

        public void Init(string productName, string displayName, string version)
        {
        }

        public Task<bool> Commit(UserInfo user, string title, string content, IList<string> attachments, List<string> tags, CustomInfo[] customInfos)
        {
            return Task.FromResult(false);
        }
    }
}
