/*
 * Visit lifecycle states serialized by name; Completed is listed first, so an unset value reads as
 * Completed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum VisitStatuses
    {
        Completed,
        PaymentRefunded,
        ReservationCanceled,
        Void,
        Open,
        WorkInProgress,
        Delivered,
        Assigned,
        Rejected,
        Closed,
        Cancelled,
        Waiting
    }
}
