/*
 * Reservation states serialized as names; None is listed first, so it is the default value zero.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ReservationStatuses
    {
        None,
        Active,
        Canceled,
        CheckedIn,
        Closed,
        Created,
        Paused,
        Pending
    }
}
