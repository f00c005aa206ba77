/*
 * Common contract for stored records: Id, PartitionKey and a read-only RowKey, a Collection name,
 * creation and modification times, Deleted and Sync flags, and a Timestamp.
 */
using System;

namespace SydaRel.Infopoint.Base
{
    public interface IStorageBase
    {
        string Id { get; set; }
        string PartitionKey { get; set; }
        string RowKey { get; }
        string Collection { get; set; }
        DateTime CreatedDT { get; set; }
        DateTime LastModifiedDT { get; set; }
        bool Deleted { get; set; }
        bool Sync { get; set; }
        DateTimeOffset Timestamp { get; set; }
    }

}
