/*
 * Describes one participant in a message's MessageUsers list: whether they sent it or are a
 * customer, their contact and branch details, mute and delete flags, and when the message was
 * received and seen.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements(ignoreExtraElements: true)]
    public class MessageUser
    {
        public bool Sender { get; set; }
        public bool Customer { get; set; }
        public string UserId { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string CountryCode { get; set; }
        public string MobileNumber { get; set; }
        public string BranchId { get; set; }
        public string BranchName { get; set; }
        public string JobTitle { get; set; }
        public string ImageUrl { get; set; }
        public string Locality { get; set; }
        public string MessagingId { get; set; }
        public bool Muted { get; set; }
        public bool Deleted { get; set; }
        /// <summary>
        /// ReceivedAt and SeenAt stay DateTime.MinValue until assigned.
        /// </summary>
        public DateTime ReceivedAt { get; set; }
        public DateTime SeenAt { get; set; }
    }
}
