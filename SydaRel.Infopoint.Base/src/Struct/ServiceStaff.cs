/*
 * Records a staff member's id and name with the service time, post-service time, cost, price and
 * retail price attached to them. MongoDB skips undeclared stored fields on load.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements(true)]
    public class ServiceStaff
    {
        public ServiceStaff()
        {
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public decimal ServiceTime { get; set; }

        public decimal PostServiceTime { get; set; }

        public decimal Cost { get; set; }

        public decimal Price { get; set; }

        public decimal RetailPrice { get; set; }
    }
}
