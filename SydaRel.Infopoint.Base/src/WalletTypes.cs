/*
 * Digital wallet providers a payment can use, serialized by their member names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum WalletTypes
    {
        AliPay,
        ApplePay,
        ClickToPay,
        GooglePay,
        PayPal,
        WeChatPay
    }
}
