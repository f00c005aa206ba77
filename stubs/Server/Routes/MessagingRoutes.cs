// Stand-in for the app's backend server: the Messaging routes the Messages tab and the conversation
// call (/Messaging/MessagingData: delete or mute a conversation, mark it seen, delete one message,
// and the catch-up call after a reconnect; /Messaging/GetCustomers: the customers to write to), and
// the media of messages at /messaging/media/<name>.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Data;
using SydaRel.Infopoint.Server.Hubs;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// Changes to the caller's part of stored messages (MessageData). The request's UserId must
    /// be the caller.
    /// </summary>
    public sealed class MessagingRoutes
    {
        /// <summary>
        /// Where the media of messages are served.
        /// </summary>
        public const string MediaPath = "/messaging/media/";

        private readonly ServerContext _context;
        private IHubContext<MessagingHub> _messagingHub;

        public MessagingRoutes(ServerContext context)
        {
            _context = context;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            _messagingHub = routes.ServiceProvider.GetRequiredService<IHubContext<MessagingHub>>();
            routes.MapService(_context, "/Messaging/MessagingData", RouteAccess.Session, MessagingData);
            routes.MapService(_context, "/Messaging/GetCustomers", RouteAccess.Session, GetCustomers);
            routes.MapGet(MediaPath + "{name}", ServeMedia);
        }

        /// <summary>
        /// The folder beside the data file where the media of messages are kept.
        /// </summary>
        public static string MediaFolder(ServerContext context)
        {
            return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(context.Store.FilePath)), "messaging");
        }

        /// <summary>
        /// A medium of a message, with its length (the app reads a download by it).
        /// </summary>
        private async Task ServeMedia(HttpContext httpContext)
        {
            var name = Path.GetFileName(httpContext.Request.RouteValues["name"]?.ToString() ?? string.Empty);
            var file = new FileInfo(Path.Combine(MediaFolder(_context), name));
            if (name.Length == 0 || !file.Exists)
            {
                httpContext.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }

            httpContext.Response.ContentType = "application/octet-stream";
            httpContext.Response.ContentLength = file.Length;
            await httpContext.Response.SendFileAsync(file.FullName);
        }

        /// <summary>
        /// The customers of the business (the request's Data is its id) as people to write to,
        /// by name: a customer is known by its customer id.
        /// </summary>
        private ServiceReply GetCustomers(ServiceCall call)
        {
            var businessId = call.DataAs<string>();
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var customers = _context.Store.Typed<CustomerPass>(businessId)
                .Where(pass => !pass.Deleted)
                .Select(pass => new MessageUser
                {
                    UserId = string.IsNullOrEmpty(pass.CustomerId) ? pass.Id : pass.CustomerId,
                    Name = pass.UserName ?? string.Empty,
                    FirstName = (pass.UserName ?? string.Empty).Split(' ')[0],
                    CountryCode = pass.CountryCode ?? string.Empty,
                    MobileNumber = pass.MobileNumber ?? string.Empty,
                    Locality = pass.Locality ?? string.Empty,
                    ImageUrl = pass.PictureURL,
                    Customer = true
                })
                .OrderBy(user => user.Name)
                .ToList();

            return ServiceReply.Ok(customers);
        }

        /// <summary>
        /// By Operation: Delete with no MessageId removes the conversation GroupId for the caller; PATCH (Mute)
        /// mutes or unmutes it for the caller; Update (SeenAt) marks its messages seen by the
        /// caller, and the others in it are told (SeenAtData); Delete removes the one message
        /// MessageId, for everybody when the caller sent it; Task asks for what the caller missed, which the reply's Messages carries. The
        /// answer is true.
        /// </summary>
        private ServiceReply MessagingData(ServiceCall call)
        {
            var request = call.DataAs<MessagingRequest>() ?? new MessagingRequest();
            if (!string.IsNullOrEmpty(request.UserId) && request.UserId != call.SessionUserId)
            {
                return ServiceReply.Refuse("You can only change your own messages.");
            }

            // Each change reads the messages and writes them back in one step, so two changes at
            // once (mute and seen) cannot undo each other.
            var reply = _context.Store.Atomically(() => Change(call, request));
            if (call.Operation == "Update" && !reply.Error)
            {
                // The others in the conversation (its id is their ids) see that the caller read it.
                var others = (request.GroupId ?? string.Empty).Split(',').Where(id => id.Length > 0 && id != call.SessionUserId).ToList();
                _ = _messagingHub.Clients.Users(others).SendAsync("SeenAtData", request.GroupId);
            }

            return reply;
        }

        /// <summary>
        /// The change itself, with the store locked.
        /// </summary>
        private ServiceReply Change(ServiceCall call, MessagingRequest request)
        {
            var userId = call.SessionUserId;
            switch (call.Operation)
            {

                case "PATCH":
                    ChangeConversation(userId, request.GroupId, member => member.Muted = request.Muted);
                    break;
                case "Update":
                    var seenAt = request.SeenAt == default ? DateTime.UtcNow : Json.ToUtc(request.SeenAt);
                    ChangeConversation(userId, request.GroupId, member =>
                    {
                        if (member.SeenAt == default)
                        {
                            member.SeenAt = seenAt;
                        }
                    });
                    break;
                case "Delete" when string.IsNullOrEmpty(request.MessageId):
                    ChangeConversation(userId, request.GroupId, member => member.Deleted = true);
                    break;
                case "Delete":
                    if (!DeleteMessage(userId, request.MessageId))
                    {
                        return ServiceReply.Refuse("The message was not found.");
                    }

                    break;
                case "Task":
                    break;
                default:
                    return ServiceReply.Refuse($"Messaging does not do '{call.Operation}'.");
            }

            return ServiceReply.Ok(true);
        }

        /// <summary>
        /// Applies the change to the caller's entry in every message of the conversation.
        /// </summary>
        private void ChangeConversation(string userId, string groupId, Action<MessageUser> change)
        {
            foreach (var document in _context.Store.All(nameof(MessageData)))
            {
                var message = Json.ToTyped<MessageData>(document);
                if (message.GroupId != groupId && Mailbox.GroupOf(message) != groupId)
                {
                    continue;
                }

                var member = (message.MessageUsers ?? new List<MessageUser>()).FirstOrDefault(u => u.UserId == userId);
                if (member != null)
                {
                    change(member);
                    _context.Store.Upsert(nameof(MessageData), (JObject)Json.FromTyped(message));
                }
            }
        }

        /// <summary>
        /// The sender deletes a message for everybody; another member only for themself.
        /// </summary>
        private bool DeleteMessage(string userId, string messageId)
        {
            var document = _context.Store.FindAny(nameof(MessageData), d => DataStore.SameId(d.Value<string>("Id"), messageId));
            var message = document == null ? null : Json.ToTyped<MessageData>(document);
            var member = message?.MessageUsers?.FirstOrDefault(u => u.UserId == userId);
            if (member == null)
            {
                return false;
            }

            if (message.UserId == userId)
            {
                message.Deleted = true;
            }
            else
            {
                member.Deleted = true;
            }

            _context.Store.Upsert(nameof(MessageData), (JObject)Json.FromTyped(message));
            return true;
        }
    }
}
