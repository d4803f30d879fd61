// Stand-in for the EasiNote protocol's message ids (EasiNote.Server.Protocol.Messages); they are
// kept apart from EasiCamera.Server.Protocol's ids, since one client decodes both.
namespace EasiNote.Server.Protocol.Messages
{
    internal class MessageIds
    {
        public const int AppHandshake = 101;

        public const int RequestServerInfo = 102;

        public const int ResponseServerInfo = 103;

        public const int RequestNoteInfo2 = 104;

        public const int ResponseNoteInfo2 = 105;

        public const int InsertPicture = 106;

        public const int ActivateEasiNote = 107;
    }
}
