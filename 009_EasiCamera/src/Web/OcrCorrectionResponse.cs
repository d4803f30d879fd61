/*
 * Data contracts for an OCR correction result. The response derives from
 * CloudResponseDataPackageByPopulateBase, so its own members are read from the "data" object, and
 * code, message and statusCode come from the envelope. Each result carries the problem and answer
 * text, small and large box lists, and a flip flag.
 */
namespace EasiCamera.Web
{
    [System.Runtime.Serialization.DataContract]
    public class OcrCorrectionResponse : CloudResponseDataPackageByPopulateBase
    {
        [System.Runtime.Serialization.DataMember(Name = "task")]
        public string Task { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "statusCode")]
        public int StatusCode { get; set; }

        /// <summary>
        /// Starts as an empty list, so a body without "result" still gives an empty collection.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "result")]
        public System.Collections.Generic.List<OcrCorrectionResult> Results { get; set; } = new System.Collections.Generic.List<OcrCorrectionResult>();
    }

    [System.Runtime.Serialization.DataContract]
    public class OcrCorrectionResult
    {
        [System.Runtime.Serialization.DataMember(Name = "problem_type")]
        public string ProblemType { get; set; }

        /// <summary>
        /// The flag arrives as a string, not a boolean.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "correct_flag")]
        public string CorrectFlag { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "question_answer_pairs")]
        public string QuestionAnswerPairs { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "right_answer")]
        public string RightAnswer { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "small_box_list")]
        public System.Collections.Generic.List<BoxInfo> SmallBoxList { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "large_box_list")]
        public System.Collections.Generic.List<BoxInfo> LargeBoxList { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "img_flip_flag")]
        public int FlipFlag { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class BoxInfo
    {
        [System.Runtime.Serialization.DataMember(Name = "type")]
        public string Type { get; set; }

        /// <summary>
        /// The box arrives as a plain list of integers under "bbox".
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "bbox")]
        public System.Collections.Generic.List<int> Rect { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "text")]
        public string Text { get; set; }

        /// <summary>
        /// Each box has its own flip flag, separate from the result-level img_flip_flag.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "flip_flag")]
        public int FlipFlag { get; set; }
    }
}
