// Stand-in for the app's backend server: the messaging hub. The app sends a message with
// SendMessage(MessageData) and gets the stored message back; the other people in the message
// receive it as "MessageData". Media sent with the message (base64) are kept as files beside the
// data file and served at /messaging/media/<name>.

using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Protocol;
using SydaRel.Infopoint.Server.Routes;

namespace SydaRel.Infopoint.Server.Hubs
{
    /// <summary>
    /// Messages between the users of a business (and its customers).
    /// </summary>
    public sealed class MessagingHub : Hub
    {
        private readonly ServerContext _context;

        public MessagingHub(ServerContext context)
        {
            _context = context;
        }

        public override Task OnConnectedAsync()
        {
            _context.Log($"/hubs/messaging connected user={Context.UserIdentifier}");
            return base.OnConnectedAsync();
        }

        /// <summary>
        /// Stores the message as sent by the caller under a new id of the server's (in the
        /// caller's business when it names none; a business the caller may not use is refused),
        /// marks it sent, passes it on to every other user in MessageUsers and answers it.
        /// </summary>
        public async Task<MessageData> SendMessage(MessageData message)
        {
            if (message == null)
            {
                throw new HubException("The message is empty.");
            }

            var sender = Json.ToTyped<UserProfile>(_context.Store.FindUser(Context.UserIdentifier));
            if (sender == null)
            {
                throw new HubException("This account no longer exists.");
            }

            if (string.IsNullOrEmpty(message.BusinessId))
            {
                message.BusinessId = sender.BusinessId;
            }

            if (!_context.MayUserUseBusiness(sender.Id, message.BusinessId))
            {
                throw new HubException("You do not have access to this business.");
            }

            KeepMedia(message);
            var now = DateTime.UtcNow;
            _context.Store.Atomically(() =>
            {
                // The app keeps the id it gave the message; an id already in use gets a new one, so
                // no stored message is overwritten.
                if (string.IsNullOrEmpty(message.Id) || _context.Store.FindAny(nameof(MessageData), stored => stored.Value<string>("Id") == message.Id) != null)
                {
                    message.Id = "msg-" + Guid.NewGuid().ToString("N");
                }

                message.UserId = sender.Id;
                message.Collection = nameof(MessageData);
                message.CreatedDT = message.CreatedDT == default ? now : message.CreatedDT;
                message.LastModifiedDT = now;
                message.LastModifiedUser = sender.Id;
                message.Sent = true;
                message.SentDT = now;
                message.Error = false;
                message.ErrorMessage = null;

                _context.Store.Upsert(nameof(MessageData), (JObject)Json.FromTyped(message));
                return true;
            });
            _context.Log($"/hubs/messaging SendMessage user={sender.Id} business={message.BusinessId} group={message.GroupId} -> stored {message.Id}");

            var recipients = (message.MessageUsers ?? new System.Collections.Generic.List<MessageUser>())
                .Select(u => u.UserId)
                .Where(id => !string.IsNullOrEmpty(id) && id != sender.Id)
                .Distinct()
                .ToList();
            if (recipients.Count > 0)
            {
                await Clients.Users(recipients).SendAsync("MessageData", message);
            }

            return message;
        }

        /// <summary>
        /// Writes each medium the app sent as base64 to a file of its own in the messaging folder beside
        /// the data file, and points the medium at its address there; a forwarded medium already has
        /// one and stays as it is.
        /// </summary>
        private void KeepMedia(MessageData message)
        {
            foreach (var media in message.MediaList ?? new System.Collections.Generic.List<MessageMedia>())
            {
                if (string.IsNullOrEmpty(media.MediaUrl) || media.MediaUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                byte[] bytes;
                try
                {
                    bytes = Convert.FromBase64String(media.MediaUrl);
                }
                catch (FormatException)
                {
                    throw new HubException("A file of the message could not be read.");
                }

                var extension = media.MediaType switch
                {
                    MediaTypes.Image => ".jpg",
                    MediaTypes.Video => ".mp4",
                    MediaTypes.Audio => ".m4a",
                    _ => Path.GetExtension(media.MediaInfo ?? string.Empty)
                };
                var folder = MessagingRoutes.MediaFolder(_context);
                Directory.CreateDirectory(folder);
                var name = Guid.NewGuid().ToString("N") + extension;
                File.WriteAllBytes(Path.Combine(folder, name), bytes);
                media.MediaUrl = _context.Url + MessagingRoutes.MediaPath + name;
            }
        }
    }
}
