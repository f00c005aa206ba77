/*
 * CustomerGroup names a set of customers and stores each member as a CustomerGroupItem. SQLite
 * keeps that list as text in CustomersLocal, while MongoDB and Azure Table skip that string.
 */
using Microsoft.WindowsAzure.Storage.Table;
using MongoDB.Bson.Serialization.Attributes;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;
using TEntityProperty = Microsoft.WindowsAzure.Storage.Table.EntityProperty;
using TStorageAttribute = Microsoft.WindowsAzure.Storage.Table.IgnorePropertyAttribute;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements]
    public class CustomerGroup : StorageBase
    {
        public string Name { get; set; }
        /// <summary>
        /// No initializer, so Customers is null until it is assigned.
        /// </summary>
        [TextBlob("CustomersLocal")]
        public List<CustomerGroupItem> Customers { get; set; }
        [BsonIgnore]
        [TStorageAttribute]
        public string CustomersLocal { get; set; }
        /// <summary>
        /// Both flags start false, with opposite effects: a new group counts as active because
        /// InActive is false, while a new item counts as inactive because Active is false.
        /// </summary>
        public bool InActive { get; set; }
    }

    [BsonIgnoreExtraElements]
    public class CustomerGroupItem
    {
        public bool Active { get; set; }
        public string CustomerId { get; set; }
        public string Name { get; set; }
        public string MobileNumber { get; set; }
        public string Gender { get; set; }
    }
}
