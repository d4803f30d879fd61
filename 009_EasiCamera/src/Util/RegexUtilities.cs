using System.Text.RegularExpressions;

namespace EasiCamera.Util
{
    public static class RegexUtilities
    {
        /// <summary>
        /// Whether the text is a phone number: an optional "+" and 6 to 15 digits.
        /// </summary>
        public static bool IsValidPhoneNumber(string text)
        {
            return text != null && Regex.IsMatch(text, @"^\+?\d{6,15}$");
        }
    }
}
