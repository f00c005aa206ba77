/*
 * Checks FormatQuantityByUnit. Weight, volume and length are shown in their own unit with two
 * decimals, or in the smaller unit when the quantity is below one. Grams and millilitres are
 * rounded to whole numbers, Number prints as is, and Piece gives an empty string.
 */
using System.Globalization;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base.Struct;
using Xunit;

namespace SydaRel.Infopoint.Tests.Base
{
    public class UnitConversionHelperTests
    {
        /// <summary>
        /// Kilogram 0.25 is below one, so it shows as 250g; 1 shows as 1.00kg. Metre 0.5 shows as
        /// 50cm. Gram 12.6 rounds to 13g and millilitre 250.4 to 250ml.
        /// </summary>
        [Theory]
        [InlineData(MeasuringUnitTypes.Gram, "12.6", "13g")]
        [InlineData(MeasuringUnitTypes.Kilogram, "0.25", "250g")]
        [InlineData(MeasuringUnitTypes.Kilogram, "1", "1.00kg")]
        [InlineData(MeasuringUnitTypes.Litre, "0.5", "500ml")]
        [InlineData(MeasuringUnitTypes.Litre, "2.5", "2.50L")]
        [InlineData(MeasuringUnitTypes.Meter, "0.5", "50cm")]
        [InlineData(MeasuringUnitTypes.Meter, "3", "3.00m")]
        [InlineData(MeasuringUnitTypes.Millilitre, "250.4", "250ml")]
        [InlineData(MeasuringUnitTypes.Number, "3", "3")]
        [InlineData(MeasuringUnitTypes.Piece, "3", "")]
        public void QuantityIsShownInItsUnitAndSmallerUnitBelowOne(MeasuringUnitTypes unit, string quantity, string expected)
        {
            // The quantity is parsed with the invariant culture, so "0.25" reads the same on every
            // machine.
            var item = new ServiceItem { MeasuringUnit = unit, Quantity = decimal.Parse(quantity, CultureInfo.InvariantCulture) };
            var previousCulture = CultureInfo.CurrentCulture;
            // The invariant culture makes the output use "." as the decimal point, matching the
            // expected strings.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal(expected, item.FormatQuantityByUnit());
            }
            finally
            {
                CultureInfo.CurrentCulture = previousCulture;
            }
        }
    }
}
