/*
 * Holds the signed-in user's id, token, photo URL and nickname in memory. The token is updated on
 * its own and the three profile fields together, while ClearAccountInfo sets all four to null.
 */
namespace EasiCamera.Business.Login
{
    /// <summary>
    /// The signed-in account, kept for this run only.
    /// </summary>
    public class AccountInfo : IAccountInfo
    {
        public string UserId { get; private set; }

        public string Token { get; private set; }

        public string UserPhoto { get; private set; }

        public string NickName { get; private set; }

        public void UpdateToken(string token)
        {
            Token = token;
        }

        public void UpdateAccountInfo(string userId, string photoUrl, string nickName)
        {
            UserId = userId;
            UserPhoto = photoUrl;
            NickName = nickName;
        }

        public void ClearAccountInfo()
        {
            UserId = Token = UserPhoto = NickName = null;
        }
    }
}
