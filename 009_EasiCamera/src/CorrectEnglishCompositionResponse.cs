/*
 * Data contracts for the response of an English composition correction service. The response holds
 * a status and a content object. The content carries an exception flag, exception details, and a
 * correction result. The result holds an overall essay score, the essay split into sentences,
 * three dimension scores, nested lists of grammar and spelling errors, and an evaluation text.
 * Each DataMember Name binds a property to its wire field. Renaming a C# property leaves binding
 * intact, but changing a Name breaks it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EasiCamera
{
    /// <summary>
    /// Under [DataContract], only members marked [DataMember] are mapped, each under the Name it
    /// gives rather than its C# name.
    /// </summary>
    [DataContract]
    public class CorrectEnglishCompositionResponse : EasiCamera.Web.CloudResponseDataPackageByPopulateBase
    {
        [DataMember(Name = "status")]
        public int Status
        {
            get;
            set;
        }

        [DataMember(Name = "content")]
        public Content Content
        {
            get;
            set;
        }
    }

    /// <summary>
    /// ExceptionStatus decides which part of the outcome applies: with status 1 the ExceptionInfo
    /// describes the failure, otherwise Result holds the correction.
    /// </summary>
    [DataContract]
    public class Content
    {
        /// <summary>
        /// 0: 正常; 1: 异常
        /// </summary>

        [DataMember(Name = "exception_status")]
        public int ExceptionStatus
        {
            get;
            set;
        }

        /// <summary>
        /// 当"exception_status": 1时，错误信息
        /// </summary>
        [DataMember(Name = "exception_information")]
        public ExceptionInfo ExceptionInfo
        {
            get;
            set;
        }

        [DataMember(Name = "result")]
        public CorrectionResult Result
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Codes and messages arrive as two separate string lists. Unlike GrammarError.Replacements,
    /// these lists have no initializer.
    /// </summary>
    [DataContract]
    public class ExceptionInfo
    {
        [DataMember(Name = "exception_code")]
        public List<string> CodeStrings
        {
            get;
            set;
        }

        [DataMember(Name = "exception_message")]
        public List<string> Messages
        {
            get;
            set;
        }
    }

    /// <summary>
    /// GrammarErrors and SpellingErrors are lists of lists, so each outer entry holds its own group
    /// of zero or more errors.
    /// </summary>
    [DataContract]
    public class CorrectionResult
    {
        /// <summary>
        /// 总体评分，共100分
        /// </summary>
        [DataMember(Name = "essay_score")]
        public double EssayScore
        {
            get;
            set;
        }

        /// <summary>
        ///  对作文进行切句处理
        /// </summary>
        [DataMember(Name = "process_essay_text")]
        public List<string> ProcessEssayText
        {
            get;
            set;
        }

        /// <summary>
        /// 写作 3 个子维度分数
        /// </summary>
        [DataMember(Name = "three_dimension_scores")]
        public DimensionScores DimensionScores
        {
            get;
            set;
        }

        /// <summary>
        /// 语法错误
        /// </summary>
        [DataMember(Name = "grammar_errors_list")]
        public List<List<GrammarError>> GrammarErrors
        {
            get;
            set;
        }

        /// <summary>
        /// 总体评价，暂为空字符串
        /// </summary>
        [DataMember(Name = "evaluation_text")]
        public string Evaluation
        {
            get;
            set;
        }

        /// <summary>
        /// 拼写拦截结果
        /// </summary>
        [DataMember(Name = "spelling_errors_list")]
        public List<List<SpellingError>> SpellingErrors
        {
            get;
            set;
        }
    }

    /// <summary>
    /// The three maxima, 30 + 35 + 35, add up to 100, the same scale as EssayScore.
    /// </summary>
    [DataContract]
    public class DimensionScores
    {
        /// <summary>
        /// 用词得分，满分30分
        /// </summary>
        [DataMember(Name = "vocab")]
        public double VocabularyScore
        {
            get;
            set;
        }

        /// <summary>
        /// 逻辑，连贯性，满分35分
        /// </summary>
        [DataMember(Name = "coherence")]
        public double CoherenceScore
        {
            get;
            set;
        }

        /// <summary>
        /// 语法，满分 35 分
        /// </summary>
        [DataMember(Name = "grammar_sent")]
        public double GrammarScore
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Marks a region from (FromX, FromY) to (ToX, ToY). Replacements starts as an empty list, so
    /// code that builds an instance by hand can add candidates without a null check.
    /// </summary>
    [DataContract]
    public class GrammarError
    {
        /// <summary>
        /// 红色区域的结尾坐标x
        /// </summary>
        [DataMember(Name = "tox")]
        public int ToX
        {
            get;
            set;
        }

        /// <summary>
        /// 红色区域的结尾坐标y，一般是同一行
        /// </summary>
        [DataMember(Name = "toy")]
        public int ToY
        {
            get;
            set;
        }

        /// <summary>
        /// 红色区域开始坐标x
        /// </summary>
        [DataMember(Name = "fromx")]
        public int FromX
        {
            get;
            set;
        }

        /// <summary>
        /// 红色区域开始坐标y
        /// </summary>
        [DataMember(Name = "fromy")]
        public int FromY
        {
            get;
            set;
        }

        [DataMember(Name = "ruleId")]
        public string RuleId
        {
            get;
            set;
        }

        [DataMember(Name = "context")]
        public string Context
        {
            get;
            set;
        }

        /// <summary>
        /// 对问题的解释
        /// </summary>
        [DataMember(Name = "context_based_explanation")]
        public string Explanation
        {
            get;
            set;
        }

        /// <summary>
        /// 替换候选词
        /// </summary>
        [DataMember(Name = "replacements")]
        public List<string> Replacements
        {
            get;
            set;
        } = new List<string>();
    }

    /// <summary>
    /// Wire names differ from property names here. fromx binds to StartOffset and tox to EndOffset:
    /// the same keys GrammarError reads as coordinates are read here as offsets. The singular
    /// "replacement" binds to the list Correct, which starts empty.
    /// </summary>
    [DataContract]
    public class SpellingError
    {
        /// <summary>
        /// 拼写错误开始的下标
        /// </summary>
        [DataMember(Name = "fromx")]
        public int StartOffset
        {
            get;
            set;
        }

        /// <summary>
        /// 拼写错误结束的下标
        /// </summary>
        [DataMember(Name = "tox")]
        public int EndOffset
        {
            get;
            set;
        }

        /// <summary>
        /// 拼写错误被截取的单词
        /// </summary>
        [DataMember(Name = "incorrect")]
        public string Misspell
        {
            get;
            set;
        }

        /// <summary>
        /// 修改建议列表
        /// </summary>
        [DataMember(Name = "replacement")]
        public List<string> Correct
        {
            get;
            set;
        } = new List<string>();
    }
}
