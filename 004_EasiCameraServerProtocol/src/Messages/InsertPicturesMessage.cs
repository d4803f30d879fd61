using Sytazo.Pipe.Protocol;
using System.Collections.Generic;

namespace EasiCamera.Server.Protocol.Messages
{
	/// <summary>
	/// Insert pictures message.
	/// </summary>
    [Message(MessageIds.InsertPictures)]
    public class InsertPicturesMessage : JsonBodyMessage
    {
        /// <summary>
        /// Gets or sets the file paths.
        /// </summary>
        public List<string> FilePaths { get; set; }

        /// <summary> 
        /// Initializes a new instance of the <see cref="InsertPicturesMessage"/> class.
        /// </summary>
        public InsertPicturesMessage()
        {
            // Starts empty so ToString can use Count. Setting FilePaths to null makes ToString
            // throw.
            FilePaths = new List<string>();
        }

        /// <summary>
        /// Overwrite method ToString.
        /// the method ToString would call by Logger. 
        /// </summary>
        /// <returns>Message body.</returns>
        public override string ToString()
        {
            // Paths are joined with "||". For example, two paths give "Count of Image:2,
            // FilePaths:a.png||b.png".
            var files = string.Join("||", FilePaths);
            return $"Count of Image:{FilePaths.Count}, {nameof(FilePaths)}:{files}";
        }
    }

	/// <summary>
	/// In getting file state.
	/// </summary>
	[Message(MessageIds.InsertPicturesState)]
    public class ResponseInsertPicturesMessage : JsonBodyMessage
    {
        /// <summary>
        /// Gets or sets the state.
        /// State indicates whether reading files succeed. 'true' means succeed, 'false' means failed.
        /// </summary>
        /// <value>The state.</value>
        public bool State { get; set; }

        /// <inheritdoc/>
        public override string ToString()
        {
            // Written to the send and receive logs.
            return $"{nameof(State)}:{State}";
        }
    }
}
