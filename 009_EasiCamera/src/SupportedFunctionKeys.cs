/*
 * Command-line style switch strings, each starting with a dash.
 */
namespace EasiCamera
{
    public static class SupportedFunctionKeys
    {
        public const string CalledFrom = "-from";
        public const string CallFromBackgroundProcess = "-call_from_background";
    }
}
