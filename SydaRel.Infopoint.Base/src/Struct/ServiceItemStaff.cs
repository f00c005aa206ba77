/*
 * Names one staff member on a service line by id and name; stored fields not declared here are
 * skipped on load.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements(true)]
    public class ServiceItemStaff
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
