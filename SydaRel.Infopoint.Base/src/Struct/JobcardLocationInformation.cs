/*
 * Holds one location recorded for a job, stored in CustomerVisit.ServiceLocations: its type, when
 * and whether it was captured, a postal address and its coordinates.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements(ignoreExtraElements: true)]
    public class JobcardLocationInformation
    {
        [EntityEnumPropertyConverter]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentation(MongoDB.Bson.BsonType.String)]
        public ServiceLocationTypes ServiceLocationType { get; set; }
        public DateTime CapturedDT { get; set; }
        /// <summary>
        /// LocationCaptured is a separate flag, so a record can carry an address while Latitude and
        /// Longitude stay at their default of 0.
        /// </summary>
        public bool LocationCaptured { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Zipcode { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
