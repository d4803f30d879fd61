/*
 * Message strings for the start and end of pen writing; each value equals its constant's name.
 */
namespace EasiCamera
{
    public static class CameraPenModeMessage
    {
        public const string WritingStarted = "WritingStarted";
        public const string WritingCompleted = "WritingCompleted";
    }
}
