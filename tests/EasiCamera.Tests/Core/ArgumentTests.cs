/*
 * Checks command-line parsing and how the -from value chooses the host instance. ArgumentEngine
 * keeps the parsed result in static state, so each test calls Parse before it reads anything.
 */
using System;
using Xunit;

namespace EasiCamera.Tests.Core
{
    /// <summary>
    /// The start-up path of 007 and 010: ArgumentEngine.Parse, then Get("-from") into
    /// InstanceTypes.GetInstanceType.
    /// </summary>
    public class ArgumentTests
    {
        [Fact]
        public void From_IsReadWithoutCase_AndPicksTheHostInstance()
        {
            // Keys match without regard to case, both when parsed and when read; "-dangling" is
            // last and has no value, so it is not stored.
            ArgumentEngine.Parse(new[] { "-From", "EN3C", "-call_from_background", "1", "-dangling" });

            Assert.Equal(InstanceType.En3C, InstanceTypes.GetInstanceType(ArgumentEngine.Get("-from")));
            Assert.True(ArgumentEngine.TryGet("-CALL_FROM_BACKGROUND", out var background));
            Assert.Equal("1", background);
            Assert.False(ArgumentEngine.TryGet("-dangling", out _));
        }

        [Fact]
        public void From_MissingOrUnknown_GivesDefaultInstance()
        {
            // "en4" names no known instance, and with no arguments at all the result is also
            // Default.
            ArgumentEngine.Parse(new[] { "-from", "en4" });
            Assert.Equal(InstanceType.Default, InstanceTypes.GetInstanceType(ArgumentEngine.Get("-from")));

            ArgumentEngine.Parse(new string[0]);
            Assert.Equal(InstanceType.Default, InstanceTypes.GetInstanceType(ArgumentEngine.Get("-from")));
        }

        [Fact]
        public void Parse_RepeatedKey_Throws()
        {
            // "-from" and "-FROM" differ only in case, so they count as the same key given twice.
            Assert.Throws<ArgumentException>(() => ArgumentEngine.Parse(new[] { "-from", "en5", "-FROM", "en3" }));
        }
    }
}
