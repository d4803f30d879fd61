using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Collections.Generic;

namespace EasiCamera.Server.Protocol.Messages
{
    /// <summary>
    /// Size info.
    /// </summary>
    /// <description>
    /// We support only "SrteetchToFill" type of picture. So only the width and height is enough.
    /// </description>
    [DataContract]
    public class SizeInfo
    {
        /// <summary>
        /// The widths of each picture.
        /// </summary>
        [DataMember]
        public List<int> Widths { get; set; }

        /// <summary>
        /// The heights of each picture.
        /// </summary>
        [DataMember]
        public List<int> Heights { get; set; }

        /// <summary>
        /// Init the SizeInfo.
        /// </summary>
        public SizeInfo()
        {
            // Widths and Heights are parallel: index i in both describes picture i, so the two
            // lists must stay the same length.
            Widths = new List<int>();
            Heights = new List<int>();
        }
    }
}
