/*
 * Holds the launch options parsed from the first command-line argument and writes them back in the
 * same positional format. The constructor sets defaults, splits args[0] on semicolons, spaces,
 * commas, dots and slashes, and reads fields by index: start type, language, authority and a flag.
 * ToString emits only the first three, so the flag reads back as false.
 */
using System.Collections.Generic;
using System.Linq;

namespace DrareNex
{
    public class StartArgs
    {
        /// <summary>
        /// 表示参数一，总是积为 <see cref="StartType"/>。
        /// </summary>
        public StartType StartType { get; set; }

        /// <summary>
        /// 表示参数二权限，总是积为 <see cref="Authority"/>。
        /// </summary>
        public Authority Authority { get; set; }

        /// <summary>
        /// 表示参数三语言，总是积为 <see cref="LanguageType"/>。
        /// </summary>
        public LanguageType LanguageType { get; set; }

        /// <summary>
        /// 表示参数四：是否显示“查询检测更新”页面。
        /// </summary>
        public bool PartialComplete { get; set; }

        /// <summary>
        /// 用命令行参数生成的参数情况
        /// 提示参数格式：类型;语言;权限
        /// </summary>
        /// <param name="args"></param>
        public StartArgs(IList<string> args)
        {
            Authority = Authority.Normal;
            StartType = StartType.UserStart;
            LanguageType = LanguageType.zhCHS;
            PartialComplete = false;

            if (args == null || !args.Any())
                return;

            // Empty pieces are kept, so positions stay fixed, e.g. "UserStart;;Admin" still puts
            // Admin at index 2.
            string[] sp = args[0].Split(new string[] { @";", @" ", @",", ".", @"/" }, System.StringSplitOptions.None);

            for (int i = 0; i < sp.Length; i++)
            {
                switch (i)
                {
                    case 0:  // 1
                        {
                            StartType type;
                            // A failed, case-sensitive parse gives default(StartType), the enum's
                            // zero value, which replaces the UserStart default set above.
                            StartType = System.Enum.TryParse(sp[0], out type) ? type : default(StartType);
                            break;
                        }
                    case 1:  //2
                        {
                            // The second field is read but ignored; the language always stays
                            // zhCHS.
                            LanguageType = LanguageType.zhCHS; // 暂时没多语言包
                            break;
                        }
                    case 2:  //3
                        {
                            Authority auth;
                            Authority = System.Enum.TryParse(sp[2], out auth) ? auth : default(Authority);
                            break;
                        }
                    case 3:  //4
                        {
                            bool p;
                            // bool.TryParse ignores case, so "True" or "true" sets the flag and
                            // anything else clears it.
                            PartialComplete =  bool.TryParse(sp[3], out p) && p;
                            break;
                        }
                }
            }
        }

        public sealed override string ToString()
        {
            return $"{StartType};{LanguageType};{Authority}";
        }
    }
}
