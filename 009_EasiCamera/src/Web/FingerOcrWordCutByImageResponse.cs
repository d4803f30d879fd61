/*
 * Data contracts for a character and word segmentation result, mapped from the JSON "code",
 * "message" and "data" fields. The response derives from JsonResponse directly, not from the
 * populate bases, so Code merging and unwrapping of "data" do not apply here. The result nests
 * lists of characters, words and "sens" entries, and each entry has text, a coordinate list and
 * size details.
 */
namespace EasiCamera.Web
{
    [System.Runtime.Serialization.DataContract]
    public class FingerOcrWordCutByImageResponse : Sytazo.Net.Http.JsonResponse
    {
        /// <summary>
        /// The JSON "code" field is stored under the name Status.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "code")]
        public int Status { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "message")]
        public string Message { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "data")]
        public FingerOcrWordCutResult Data { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class FingerOcrWordCutResult
    {
        [System.Runtime.Serialization.DataMember(Name = "taskid")]
        public string Task { get; set; }

        /// <summary>
        /// Each WordCutResult groups three lists: chars use CharCutInfo, while words and sens use
        /// WordCutInfo.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "result")]
        public System.Collections.Generic.List<WordCutResult> Results { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class WordCutResult
    {
        [System.Runtime.Serialization.DataMember(Name = "chars")]
        public System.Collections.Generic.List<CharCutInfo> Chars { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "words")]
        public System.Collections.Generic.List<WordCutInfo> Words { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "sens")]
        public System.Collections.Generic.List<WordCutInfo> Sens { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class CharCutInfo
    {
        [System.Runtime.Serialization.DataMember(Name = "content")]
        public string Content { get; set; }

        /// <summary>
        /// Coordinates arrive as a flat list of integers.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "coord")]
        public System.Collections.Generic.List<int> Coord { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "height")]
        public int Height { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "size_status")]
        public string SizeStatus { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "dist")]
        public int Distance { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class WordCutInfo : CharCutInfo
    {
        [System.Runtime.Serialization.DataMember(Name = "coord_list")]
        public System.Collections.Generic.List<System.Collections.Generic.List<int>> CoordList { get; set; }
    }
}
