/*
 * Defines a sellable subscription plan: name, descriptions, price, tax rate, country, active flag
 * and availability window. It also converts the plan's validity, stored as a count plus a unit,
 * into a number of days measured from the current UTC time.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements(true)]
    public class SubscriptionPlan : StorageBase
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string PriceDescription { get; set; }

        public string Notes { get; set; }

        public int Validity { get; set; }

        [EntityEnumPropertyConverter]
        [JsonConverter(typeof(StringEnumConverter)), BsonRepresentation(BsonType.String)]
        public SubcriptionValidityUnit ValidityUnit { get; set; }

        public decimal Price { get; set; }

        public decimal TaxPercentage { get; set; }

        public string Country { get; set; }

        public bool Active { get; set; }

        public DateTime AvailableFrom { get; set; }

        public DateTime AvailabltTill { get; set; }

        /// <summary>
        /// Gets validity in days.
        /// </summary>
        /// <returns>The validity in days.</returns>
        public int GetValidityInDays()
        {
            // The result depends on when the method runs, because months and years vary in length:
            // a one-month plan gives 28 to 31 days and a one-year plan 365 or 366.
            var start = DateTime.UtcNow;
            var end = DateTime.UtcNow;

            // For a unit outside the three cases, end keeps a second UtcNow reading taken just
            // after start, so the result is 0.
            switch (ValidityUnit)
            {
                case SubcriptionValidityUnit.Days:
                    end = start.AddDays(Validity);
                    break;
                case SubcriptionValidityUnit.Months:
                    end = start.AddMonths(Validity);
                    break;
                case SubcriptionValidityUnit.Years:
                    end = start.AddYears(Validity);
                    break;
            }

            // Days drops any fraction, which loses nothing here since only whole days, months or
            // years were added. A negative Validity gives a negative count.
            return (end - start).Days;
        }
    }
}
