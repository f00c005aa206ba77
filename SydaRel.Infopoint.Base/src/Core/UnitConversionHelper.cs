/*
 * Turns a ServiceItem's quantity into display text with a unit suffix chosen by its MeasuringUnit.
 * Metric amounts below one switch to the smaller unit.
 */
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Base.Core
{
    public static class UnitConversionHelper
    {
        /// <summary>
        /// Gram and Millilitre round to whole numbers. Kilogram, Litre and Meter below 1 become g,
        /// ml or cm; otherwise they show two decimals. NoUnit, Unit, Piece and unlisted values
        /// return an empty string.
        /// </summary>
        public static string FormatQuantityByUnit(this ServiceItem serviceItem)
        {
            var result = string.Empty;
            switch(serviceItem.MeasuringUnit)
            {
                case MeasuringUnitTypes.Gram:
                    result = serviceItem.Quantity.ToString("0") + "g";
                    break;
                case MeasuringUnitTypes.Kilogram:
                    // Example: 0.25 kg gives "250g", and 1.5 kg gives "1.50kg". 0.9996 kg gives
                    // "1000g" because the "0" format rounds.
                    if (serviceItem.Quantity < 1)
                    {
                        result = (serviceItem.Quantity * 1000).ToString("0") + "g";
                    }
                    else
                    {
                        result = serviceItem.Quantity.ToString("F2") + "kg";
                    }
                    break;
                case MeasuringUnitTypes.Litre:
                    if (serviceItem.Quantity < 1)
                    {
                        result = (serviceItem.Quantity * 1000).ToString("0") + "ml";
                    }
                    else
                    {
                        result = serviceItem.Quantity.ToString("F2") + "L";
                    }
                    break;
                case MeasuringUnitTypes.Meter:
                    if (serviceItem.Quantity < 1)
                    {
                        // Metres convert to centimetres by multiplying by 100, not 1000, so 0.5
                        // gives "50cm".
                        result = (serviceItem.Quantity * 100).ToString("0") + "cm";
                    }
                    else
                    {
                        result = serviceItem.Quantity.ToString("F2") + "m";
                    }
                    break;
                case MeasuringUnitTypes.Millilitre:
                    result = serviceItem.Quantity.ToString("0") + "ml";
                    break;
                case MeasuringUnitTypes.Number:
                    // Number uses the default ToString format, with no fixed decimals and no
                    // suffix.
                    result = serviceItem.Quantity.ToString();
                    break;
                default:
                    
                    break;
            }
            return result;
        }
    }
}
