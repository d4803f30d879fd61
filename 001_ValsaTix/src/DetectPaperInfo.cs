/*
 * Carries a paper-detection return code and corner coordinates across remoting boundaries.
 */
using System;

namespace ValsaTix
{
    /// <summary>
    /// 检测纸张后返回的结果
    /// </summary>
    public class DetectPaperInfo : MarshalByRefObject
    {
        public int ReturnCode { get; set; }
        public int[] Result { get; set; }
    }
}
