/*
 * Checks Utils.UpdateQuantityBasedOnUnit for each measuring unit. Numbers and grams become whole,
 * kilograms keep three decimals, meters keep two, and a line with no unit keeps its quantity
 * unchanged.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.Helpers;
using Xunit;

namespace SydaRel.Infopoint.Tests.Mobile
{
    /// <summary>
    /// The quantity a jobcard or cart line keeps for its measuring unit.
    /// </summary>
    public class QuantityByUnitTests
    {
        [Theory]
        [InlineData(MeasuringUnitTypes.Number, 2.5, 3)]
        [InlineData(MeasuringUnitTypes.Gram, 250.4, 250)]
        [InlineData(MeasuringUnitTypes.Kilogram, 1.23456, 1.235)]
        [InlineData(MeasuringUnitTypes.Meter, 0.456, 0.46)]
        [InlineData(MeasuringUnitTypes.NoUnit, 0.3333, 0.3333)]
        public void TheQuantityIsKeptToThePrecisionOfItsUnit(MeasuringUnitTypes unit, double quantity, double kept)
        {
            // 2.5 becoming 3 shows that a half is rounded up, not to the even 2.
            Assert.Equal((decimal)kept, Utils.UpdateQuantityBasedOnUnit(unit, (decimal)quantity));
        }
    }
}
