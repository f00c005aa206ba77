/*
 * Payment method kinds serialized as names; renaming a member changes its JSON text, so values
 * written earlier would no longer read back.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PaymentMethodTypes
    {
        BankAccount,
        NetBanking,
        Card,
        Cash,
        Klarna,
        Online,
        Points,
        Wallet,
        Upi,
        Provisional,
        ClearDues,
        PayLater,
        Invoice,
        Reservation
    }
}
