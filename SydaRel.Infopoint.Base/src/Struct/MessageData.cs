/*
 * Stores one chat message with its sender, group, participants and media, plus the fields of a
 * quoted reply and the delivery state. The participant and media lists are serialized into SQLite
 * text columns, and Azure Table and MongoDB ignore those string properties. MessageImage describes
 * an image by id, URL and size.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using Microsoft.WindowsAzure.Storage.Table;
using SQLiteNetExtensions.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements(ignoreExtraElements: true)]
    public class MessageData : StorageBase
    {
        public string CompanyName { get; set; }
        public string UserId { get; set; }
        public string GroupId { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// No initializer, so MessageUsers and MediaList are null on a new message until assigned.
        /// </summary>
        [TextBlob("MessageUsersLocal")]
        public List<MessageUser> MessageUsers { get; set; }
        
        [IgnoreProperty]
        [BsonIgnore]
        public string MessageUsersLocal { get; set; }

        [TextBlob("MediaListLocal")]
        public List<MessageMedia> MediaList { get; set; }

        [IgnoreProperty]
        [BsonIgnore]
        public string MediaListLocal { get; set; }

        /// <summary>
        /// Set to the UTC time at construction, and replaced by a deserializer when the stored
        /// record carries a value.
        /// </summary>
        public System.DateTime MessageDT { get; set; } = DateTime.UtcNow;
        /// <summary>
        /// The Reply fields hold the quoted message's id, time, text, media and sender name on this
        /// record.
        /// </summary>
        public string ReplyMessageId { get; set; }
        public DateTime ReplyMessageDT { get; set; }
        public string ReplyMessageText { get; set; }
        public string ReplyMedia { get; set; }
        public string ReplyName { get; set; }

        public bool Sent { get; set; }
        public DateTime SentDT { get; set; }
        public bool Error { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class MessageImage
    {
        public int ImageId { get; set; }
        public string ImageUrl { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
