/*
 * Read-only account fields that this interface changes only through UpdateToken, UpdateAccountInfo
 * and ClearAccountInfo.
 */
namespace EasiCamera
{
    public interface IAccountInfo
    {
        string UserId { get; }

        string Token { get; }

        string UserPhoto { get; }

        string NickName { get; }

        void UpdateToken(string token);

        void UpdateAccountInfo(string userId, string photoUrl, string nickName);

        void ClearAccountInfo();
    }
}
