/*
 * Campaign kinds serialized to JSON by name, so renaming a member breaks reading any JSON that
 * holds the old name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CampaignTypes
    {
        Advertisement,
        BuyXGetY,
        Event,
        SpendXGetY,
        VisitXGetY,
        Birthday,
        Custom,
        Voucher,
        Operational,
        Combo,
        Locationless,
        Promotion
    }
}
