namespace EasiCamera.Server.Protocol.Messages
{
    /// <summary>
    /// Message ids.
    /// </summary>
    internal class MessageIds
    {
        /// <summary>
        /// The app handshake.
        /// </summary>
        public const int AppHandshake = 1;

        /// <summary>
        /// The server contacted.
        /// </summary>
        public const int ServerContacted = 2;

        /// <summary>
        /// The insert pictures.
        /// </summary>
		public const int InsertPictures = 50;

        /// <summary>
        /// The insert pictures state.
        /// </summary>
		public const int InsertPicturesState = 51;

        /// <summary>
        /// The note info require
        /// </summary>
        public const int RequestNoteInfo = 11;

        /// <summary>
        /// The responsive note info
        /// </summary>
        public const int ResponseNoteInfo = 12;

        /// <summary>
        /// The response.
        /// </summary>
        public const int Response = 20;

        /// <summary>
        /// The request.
        /// </summary>
        public const int Request = 21;
    }
}
