/*
 * Describes a span of time with a start, an end, a separate duration value and an all-day flag.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements(true)]
    public class Timeframe
    {
        /// <summary>
        /// A new instance takes the current UTC tick count as its id, so instances made within the
        /// same clock tick get the same value.
        /// </summary>
        public long Id { get; set; } = DateTime.UtcNow.Ticks;

        public string Description { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public double Duration { get; set; }

        public bool AllDay { get; set; }
    }
}
