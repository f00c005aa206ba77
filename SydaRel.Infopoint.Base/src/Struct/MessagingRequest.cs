/*
 * Identifies a message and its group, user and business, along with its mute state and its receipt
 * and seen times, which stay DateTime.MinValue when unset.
 */
using System;

namespace SydaRel.Infopoint.Base.Struct
{
	public class MessagingRequest
	{
		public string UserId { get; set; }
		public string GroupId { get; set; }
		public string  MessageId{ get; set; }
		public string  MessageUserId{ get; set; }
		public string  MessageBusinessId{ get; set; }
		public bool Muted { get; set; }
		public DateTime ReceivedAt { get; set; }
		public DateTime SeenAt { get; set; }
	}
}
