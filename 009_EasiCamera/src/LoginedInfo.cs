/*
 * Immutable record of a signed-in account's token and profile data, stamped with a login time when
 * built. The public constructors require a non-blank token, resource id and account id, while
 * Empty supplies a blank instance.
 */
using System;
using EasiCamera.Util;

namespace EasiCamera
{
    public class LoginedInfo
    {
        public LoginedInfo(string encryptPassword, string token, string resourceId, string accountId, string nickname,
            string photoUrl, string phoneNumber, string phoneCountryCode)
        {
            // Null, empty or whitespace-only values all throw ArgumentNullException naming the
            // argument, even when the value is not null.
            if (string.IsNullOrWhiteSpace(token)) throw new ArgumentNullException(nameof(token));
            if (string.IsNullOrWhiteSpace(resourceId)) throw new ArgumentNullException(nameof(resourceId));
            if (string.IsNullOrWhiteSpace(accountId)) throw new ArgumentNullException(nameof(accountId));

            Token = token;
            EncryptPassword = encryptPassword;
            ResourceId = resourceId;
            AccountId = accountId;
            Nickname = nickname;
            PhotoUrl = photoUrl;
            PhoneNumber = phoneNumber;
            PhoneCountryCode = phoneCountryCode;
            // LoginTime is taken from the UTC clock at construction through ToTimeStamp.
            LoginTime = DateTime.UtcNow.ToTimeStamp();
        }

        /// <summary>
        /// Chains to the full constructor with an empty password and countryCode as
        /// PhoneCountryCode, so all three required values are checked there before this body runs.
        /// The body then assigns the other properties again and takes a new LoginTime.
        /// </summary>
        public LoginedInfo(string token, string resourceId, string accountId, string nickname,
            string photoUrl, string phoneNumber, string countryCode) : this("", token, resourceId, accountId,
            nickname, photoUrl, phoneNumber, countryCode)
        {
            if (string.IsNullOrWhiteSpace(resourceId)) throw new ArgumentNullException(nameof(resourceId));
            if (string.IsNullOrWhiteSpace(accountId)) throw new ArgumentNullException(nameof(accountId));

            Token = token;
            EncryptPassword = "";
            ResourceId = resourceId;
            AccountId = accountId;
            Nickname = nickname;
            PhotoUrl = photoUrl;
            PhoneNumber = phoneNumber;
            LoginTime = DateTime.UtcNow.ToTimeStamp();
        }

        /// <summary>
        /// Same as above without a country code, so PhoneCountryCode is null.
        /// </summary>
        public LoginedInfo(string token, string resourceId, string accountId, string nickname,
            string photoUrl, string phoneNumber) : this("", token, resourceId, accountId,
            nickname, photoUrl, phoneNumber, null)
        {
        }

        /// <summary>
        /// Used only by Empty: the other strings are empty, PhoneCountryCode stays null and
        /// LoginTime is 0.
        /// </summary>
        private LoginedInfo()
        {
            Token = string.Empty;
            ResourceId = string.Empty;
            AccountId = string.Empty;
            EncryptPassword = string.Empty;
            Nickname= string.Empty;
            PhotoUrl= string.Empty;
            PhoneNumber= string.Empty;
        }

        public string EncryptPassword { get; }
        public string Token { get; }
        public string ResourceId { get; }
        public string AccountId { get; }
        public string PhoneCountryCode { get; }
        public string Nickname { get; }
        public string PhotoUrl { get; }
        public string PhoneNumber { get; }

        /// <summary>
        /// Returns PhoneNumber when RegexUtilities accepts it as a phone number, otherwise
        /// AccountId.
        /// </summary>
        public string UserName => GetUserIdForBusiness();
        public long LoginTime { get; }

        public string AuthenticatorType { get; set; } = "";
        private string GetUserIdForBusiness()
        {
            return RegexUtilities.IsValidPhoneNumber(PhoneNumber) ? PhoneNumber : AccountId;
        }

        /// <summary>
        /// Each read builds a new blank instance, so two reads are separate objects and compare
        /// unequal by reference.
        /// </summary>
        public static LoginedInfo Empty => new LoginedInfo();
    }
}
