/*
 * Units a quantity can be measured in, serialized by name; FormatQuantityByUnit renders NoUnit,
 * Unit and Piece as empty text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MeasuringUnitTypes
    {
        Number,
        Gram,
        Kilogram,
        Millilitre,
        Litre,
        Meter,
        NoUnit,
        Unit,
        Piece
    }
}
