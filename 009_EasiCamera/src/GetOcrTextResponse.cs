/*
 * Data contract for an OCR text response: a status plus a "text" object whose "context" and
 * "title" fields bind to TextInfo.Context and TextInfo.Title; only [DataMember] members take part.
 */
using System.Runtime.Serialization;

namespace EasiCamera
{
    [DataContract]
    public class GetOcrTextResponse : EasiCamera.Web.CloudResponseDataPackageByPopulateBase
    {
        [DataMember(Name = "status")]
        public int Status
        {
            get;
            set;
        }

        [DataMember(Name = "text")]
        public TextInfo TextInfo
        {
            get;
            set;
        }
    }

    [DataContract]
    public class TextInfo
    {
        [DataMember(Name = "context")]
        public string Context
        {
            get;
            set;
        }

        [DataMember(Name = "title")]
        public string Title
        {
            get;
            set;
        }
    }
}
