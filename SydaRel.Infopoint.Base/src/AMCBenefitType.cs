/*
 * Benefit kinds for AMC, written to and read from JSON by member name rather than number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AMCBenefitType
    {
        DiscountPercentage,
        Free,
        FlatDiscount,
        CashBack,
        Price,
        Discount,
        ItemComp,
        Cash0Out,
        CashDiscount
    }
}
