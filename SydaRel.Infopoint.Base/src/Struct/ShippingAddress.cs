using MongoDB.Bson.Serialization.Attributes;

namespace SydaRel.Infopoint.Base.Struct
{
    /// <summary>
    /// Extra BSON fields are ignored, so schema changes stay backward compatible.
    /// </summary>
    [BsonIgnoreExtraElements(true)]
    public class ShippingAddress
    {
        public string FullName { get; set; }

        /// <summary>
        /// AddressLine1 + AddressLine2 + City + State + StateCode + ZIPCode
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// similar to firstline of the address (apartment or street etc.)
        /// </summary>
        public string AddressLine1 { get; set; }

        /// <summary>
        /// similar to sub town, village or landmark of the address
        /// </summary>
        public string AddressLine2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string StateCode { get; set; }

        public string EmailId { get; set; }

        public string PhoneNumber { get; set; }

        public string ZIPCode { get; set; }
    }
}
