using System;
using SQLite;

namespace SydaRel.Infopoint.Base
{
    /// <summary>
    /// Base of every entity the app keeps on the server and in its local SQLite store. Id is the
    /// primary key of the local table; BusinessId and LastModifiedUser say whose row it is and who
    /// changed it last.
    /// </summary>
    public class StorageBase : IStorageBase
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string BusinessId { get; set; }
        public string LastModifiedUser { get; set; }
        public string PartitionKey { get; set; }
        public string RowKey => Id;
        public string Collection { get; set; }
        public DateTime CreatedDT { get; set; }
        public DateTime LastModifiedDT { get; set; }
        public bool Deleted { get; set; }
        public bool Sync { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }
}
