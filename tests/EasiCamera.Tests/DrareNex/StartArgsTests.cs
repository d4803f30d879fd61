/*
 * Pins down how StartArgs parses one semicolon-separated argument (start type, language, authority
 * and an optional fourth flag) and how ToString formats it back, including defaults for missing
 * and unrecognised fields.
 */
using DrareNex;
using Xunit;

namespace EasiCamera.Tests.DrareNex
{
    public class StartArgsTests
    {
        [Fact]
        public void RelaunchArguments_ParseBackToAnAdminUserStart()
        {
            // PrepareUpdate restarts the AppData copy with ToString() as its one argument.
            var first = new StartArgs(new[] { "AutoStart;zhCHS;Normal" }) { StartType = StartType.UserStart, Authority = Authority.Admin };

            // The formatted form is parsed again to prove the round trip keeps the overridden
            // start type and authority.
            var relaunched = new StartArgs(new[] { first.ToString() });

            // The property setters replace the parsed AutoStart and Normal. The formatted text has
            // three fields, with no fourth flag.
            Assert.Equal("UserStart;zhCHS;Admin", first.ToString());
            Assert.Equal(StartType.UserStart, relaunched.StartType);
            Assert.Equal(Authority.Admin, relaunched.Authority);
        }

        [Fact]
        public void FourthField_SetsPartialComplete_AndTheLanguageStaysChinese()
        {
            var args = new StartArgs(new[] { "AutoStart;en;Normal;true" });

            Assert.Equal(StartType.AutoStart, args.StartType);
            // An "en" language field still gives zhCHS.
            Assert.Equal(LanguageType.zhCHS, args.LanguageType);
            Assert.Equal(Authority.Normal, args.Authority);
            Assert.True(args.PartialComplete);
        }

        [Fact]
        public void NoArguments_GiveANormalUserStart_ButUnknownValuesGiveAnAutoStart()
        {
            // The defaults differ by case: no argument at all gives UserStart, while an
            // unrecognised start type gives AutoStart. An unrecognised fourth field leaves
            // PartialComplete false.
            var none = new StartArgs(new string[0]);
            var unknown = new StartArgs(new[] { "Later;xx;Root;maybe" });

            Assert.Equal(StartType.UserStart, none.StartType);
            Assert.False(none.PartialComplete);
            Assert.Equal(StartType.AutoStart, unknown.StartType);
            Assert.Equal(Authority.Normal, unknown.Authority);
            Assert.False(unknown.PartialComplete);
        }
    }
}
