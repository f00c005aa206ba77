/*
 * Creative stores named content for a branch together with its Channel list, using the same
 * TextBlob pairing as Channels, so ChannelsLocal exists only for SQLite. CsvImportData carries a
 * whole CSV text along with a business id and a country code.
 */
using CsvHelper.Configuration.Attributes;
using Microsoft.WindowsAzure.Storage.Table;
using MongoDB.Bson.Serialization.Attributes;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;
using TEntityProperty = Microsoft.WindowsAzure.Storage.Table.EntityProperty;
using TStorageAttribute = Microsoft.WindowsAzure.Storage.Table.IgnorePropertyAttribute;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements]
    public class Creative : StorageBase
    {
        public string BranchId { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        [TextBlob("ChannelsLocal")]
        public List<Channel> Channels { get; set; }
        [BsonIgnore]
        [TStorageAttribute]
        public string ChannelsLocal { get; set; }
    }

    public class CsvImportData
    {
        /// <summary>
        /// The entire CSV content travels as one string rather than as a stream or a path.
        /// </summary>
        public string CsvString { get; set; }
        public string BusinessId { get; set; }
        public string CountryCode { get; set; }
    }

}
