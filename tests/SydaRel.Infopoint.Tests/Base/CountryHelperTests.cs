using System;
using SydaRel.Infopoint.Base.Core;
using Xunit;

namespace SydaRel.Infopoint.Tests.Base
{
    /// <summary>
    /// Every mapper of <see cref="CountryHelper"/> turns each identifier form of a country into its own
    /// form, and gives an empty string for its own form and for anything unlisted.
    /// </summary>
    public class CountryHelperTests
    {
        private static readonly Func<string, string>[] Mappers =
        {
            CountryHelper.GetCountryCode,
            CountryHelper.GetName,
            CountryHelper.GetShortName,
            CountryHelper.GetISOName,
            CountryHelper.GetCulture,
            CountryHelper.GetCurrency,
            CountryHelper.GetCurrencySmall
        };

        /// <summary>
        /// The forms are given in the order of <see cref="Mappers"/>: each mapper's output is the form
        /// at its own index.
        /// </summary>
        [Theory]
        [InlineData("+1", "USA", "US", "us", "en-US", "USD", "usd")]
        [InlineData("+91", "India", "IN", "in", "en-IN", "INR", "inr")]
        [InlineData("+971", "UAE", "AE", "ae", "ar-AE", "AED", "aed")]
        public void EveryMapperTurnsEveryOtherFormIntoItsOwn(params string[] forms)
        {
            for (var mapperIndex = 0; mapperIndex < Mappers.Length; mapperIndex++)
            {
                for (var inputIndex = 0; inputIndex < forms.Length; inputIndex++)
                {
                    var expected = mapperIndex == inputIndex ? string.Empty : forms[mapperIndex];
                    var actual = Mappers[mapperIndex](forms[inputIndex]);
                    Assert.True(expected == actual, $"mapper {mapperIndex} given \"{forms[inputIndex]}\" gave \"{actual}\", expected \"{expected}\"");
                }
            }
        }

        [Theory]
        [InlineData("Us")]
        [InlineData(null)]
        public void UnlistedOrWronglyCasedIdentifierGivesEmpty(string identifier)
        {
            foreach (var mapper in Mappers)
            {
                Assert.Equal(string.Empty, mapper(identifier));
            }
        }
    }
}
