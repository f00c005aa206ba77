using System;
using SydaRel.Infopoint.Base;

namespace SydaRel.Infopoint.Mobile.Helpers
{
    public static partial class Utils
    {
        /// <summary>
        /// The quantity of an item as its measuring unit can hold it: whole numbers for counted
        /// units, grams and millilitres; kilograms and litres to the gram and millilitre (three
        /// decimals); metres to the centimetre (two decimals); an item with no unit as it is.
        /// </summary>
        public static decimal UpdateQuantityBasedOnUnit(MeasuringUnitTypes measuringUnit, decimal quantity)
        {
            switch (measuringUnit)
            {
                case MeasuringUnitTypes.Kilogram:
                case MeasuringUnitTypes.Litre:
                    return Math.Round(quantity, 3, MidpointRounding.AwayFromZero);
                case MeasuringUnitTypes.Meter:
                    return Math.Round(quantity, 2, MidpointRounding.AwayFromZero);
                case MeasuringUnitTypes.NoUnit:
                    return quantity;
                default:
                    return Math.Round(quantity, 0, MidpointRounding.AwayFromZero);
            }
        }
    }
}
