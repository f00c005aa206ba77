/*
 * Checks StringExtensions.Contains: the match follows the given StringComparison, a null substring
 * throws ArgumentNullException, and an undefined comparison throws ArgumentException, each
 * exception naming its argument.
 */
using System;
using SydaRel.Infopoint.Base;
using Xunit;

namespace SydaRel.Infopoint.Tests.Base
{
    /// <summary>
    /// Calls go through the class by name: string's own Contains(string, StringComparison) would
    /// otherwise be chosen over the extension.
    /// </summary>
    public class StringExtensionsTests
    {
        [Theory]
        [InlineData("Hello World", "hello", StringComparison.OrdinalIgnoreCase, true)]
        [InlineData("Hello World", "hello", StringComparison.Ordinal, false)]
        public void MatchFollowsTheComparison(string text, string substring, StringComparison comparison, bool expected)
        {
            // The same text and substring match or fail depending only on whether the comparison
            // ignores case.
            Assert.Equal(expected, StringExtensions.Contains(text, substring, comparison));
        }

        [Fact]
        public void BadArgumentsThrowNamingTheArgument()
        {
            // ParamName must be "substring", the extension's own parameter name.
            Assert.Equal("substring", Assert.Throws<ArgumentNullException>(() => StringExtensions.Contains("text", null, StringComparison.Ordinal)).ParamName);
            // 99 is not a defined StringComparison value, so the call rejects it with ParamName
            // "comp".
            Assert.Equal("comp", Assert.Throws<ArgumentException>(() => StringExtensions.Contains("text", "t", (StringComparison)99)).ParamName);
        }
    }
}
