// Stand-in for the app's backend server: the messages each login session has been handed. Every
// reply to a logged-in call carries, in ServiceResponse.Messages, the caller's messages that this
// session has not had yet (ServiceClient adds them to the app's message store).

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Data
{
    /// <summary>
    /// The ids of the messages handed to each session token, in memory: a new login (a new token)
    /// gets the user's messages again.
    /// </summary>
    public sealed class Mailbox
    {
        private readonly DataStore _store;
        private readonly ConcurrentDictionary<string, HashSet<string>> _handedOut = new ConcurrentDictionary<string, HashSet<string>>(StringComparer.Ordinal);

        public Mailbox(DataStore store)
        {
            _store = store;
        }

        /// <summary>
        /// The user's messages (the user is one of its MessageUsers and has not deleted it) that
        /// this session has not had yet, oldest first; null when there are none.
        /// </summary>
        public List<MessageData> Take(string sessionToken, string userId)
        {
            if (string.IsNullOrEmpty(sessionToken) || string.IsNullOrEmpty(userId))
            {
                return null;
            }

            var handedOut = _handedOut.GetOrAdd(sessionToken, _ => new HashSet<string>(StringComparer.Ordinal));
            var messages = new List<MessageData>();
            lock (handedOut)
            {
                foreach (var message in _store.All(nameof(MessageData)).Select(Json.ToTyped<MessageData>))
                {
                    if (!message.Deleted && IsFor(message, userId) && handedOut.Add(message.Id))
                    {
                        messages.Add(message);
                    }
                }
            }

            return messages.Count == 0 ? null : messages.OrderBy(m => m.MessageDT).ToList();
        }

        /// <summary>
        /// The conversation's id as the app builds it: the members' user ids, sorted, joined by
        /// commas.
        /// </summary>
        public static string GroupOf(MessageData message)
        {
            return string.Join(",", (message.MessageUsers ?? new List<MessageUser>()).Select(u => u.UserId).OrderBy(id => id));
        }

        private static bool IsFor(MessageData message, string userId)
        {
            return (message.MessageUsers ?? new List<MessageUser>()).Any(u => u.UserId == userId && !u.Deleted);
        }
    }
}
