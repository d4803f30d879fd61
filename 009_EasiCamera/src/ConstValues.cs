/*
 * Application-wide constants visible only inside this assembly: the app name, the base addresses
 * of several web services and an app id.
 */
namespace EasiCamera
{
    internal static class ConstValues
    {
        public const string AppName = "EasiCamera";

        public const string IdHost = "https://id.vendor.example";

        public const string EduHost = "https://edu.vendor.example";

        public const string AccountHost = "https://account.vendor.example";

        public const string CstoreHost = "https://cstore.vendor.example";

        public const string CstoreAppId = "<CSTORE_APP_ID>";
    }
}
