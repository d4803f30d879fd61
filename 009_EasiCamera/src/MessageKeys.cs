/*
 * MessageId is 32768, and the two function keys follow it as 32769 and 32770.
 */
namespace EasiCamera
{
    public static class MessageKeys
    {
        public const int MessageId = 32768;
        public const int ExitFunctionKey = 32769;
        public const int SwitchInstanceTypeFunctionKey = 32770;
    }
}
