/*
 * Wraps a list of Channel entries as one storage entity. TextBlob keeps the list in ChannelsLocal
 * as text for SQLite, and that string is left out of MongoDB and Azure Table.
 */
using Microsoft.WindowsAzure.Storage.Table;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using TEntityProperty = Microsoft.WindowsAzure.Storage.Table.EntityProperty;
using TStorageAttribute = Microsoft.WindowsAzure.Storage.Table.IgnorePropertyAttribute;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements]
    public class Channels : StorageBase
    {
        [TextBlob("ChannelsLocal")]
        public List<Channel> ChanneList { get; set; }
        [BsonIgnore]
        [TStorageAttribute]
        public string ChannelsLocal { get; set; }
    }

    [BsonIgnoreExtraElements]
    public class Channel
    {
        public string Name { get; set; }
        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        [JsonConverter(typeof(StringEnumConverter))]
        public ChannelTypes Type { get; set; }
        /// <summary>
        /// Defaults to false, so a Channel counts as enabled unless this flag is set.
        /// </summary>
        public bool Disabled { get; set; }
    }
}
