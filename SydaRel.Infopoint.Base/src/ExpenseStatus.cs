/*
 * Expense states, active or void, serialized to JSON by member name.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ExpenseStatus
    {
        Active,
        Void
    }
}
