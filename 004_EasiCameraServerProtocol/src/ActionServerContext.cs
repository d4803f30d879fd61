using System;
using System.Collections.Generic;

namespace EasiCamera.Server.Protocol
{
    /// <summary>
    /// The context of action server.
    /// </summary>
    internal class ActionServerContext
    {
        /// <summary>
        /// Gets the application start time dictionary.
        /// The key is session identifier, the value is start time.
        /// </summary>
        /// <value>The application start time dictionary.</value>
        public Dictionary<string, DateTime> AppStartTimeDict { get; private set; }

        /// <summary>
        /// Gets or sets the activite application.
        /// </summary>
        public string ActiviteApp { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionServerContext"/> class.
        /// </summary>
        public ActionServerContext()
        {
            // Starts as an empty string rather than null; MessageServer.InitServer replaces it
            // with a generated identifier right after construction.
            ActiviteApp = string.Empty;
            // Keyed by session identifier. Dictionary.Add throws on a duplicate key, so callers
            // check ContainsKey first.
            AppStartTimeDict = new Dictionary<string, DateTime>();
        }
    }
}
