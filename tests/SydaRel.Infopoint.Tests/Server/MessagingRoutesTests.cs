/*
 * Exercises the messaging routes over HTTP and the messaging SignalR hub against a JobHarness
 * server. StartAsync seeds one salon, its owner user-ravi, a customer cus-meena, and msg-1 from
 * the owner to that customer. CallAsync wraps each payload in an envelope with the operation name
 * and always the salon's BusinessId, so GetCustomers gets its target business as the Data. Stored
 * and Member read msg-1, or one of its members, back from the store after a call. GroupId joins
 * the customer and user ids with a comma in both seeded and sent messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Tests.Jobs;
using Xunit;

namespace SydaRel.Infopoint.Tests.Server
{
    /// <summary>
    /// The server's rules behind the messaging jobs: whose customers are listed, who a deletion
    /// hides a message from, which media the hub takes.
    /// </summary>
    public class MessagingRoutesTests
    {
        private const string BusinessId = "biz-salon";

        [Fact]
        public async Task TheCustomersToWriteToAreTheBusinesssOwnAndAnotherBusinessIsRefused()
        {
            await using var harness = await StartAsync();
            // A deleted pass of the salon and a pass of another business are added, so cus-meena
            // is the only customer who should be listed.
            harness.Seed(new CustomerPass { Id = "pass-gone", BusinessId = BusinessId, CustomerId = "cus-gone", UserName = "Gone", Deleted = true });
            harness.Seed(new CustomerPass { Id = "pass-other", BusinessId = "biz-other", CustomerId = "cus-other", UserName = "Other" });

            // Data here is the business id itself, while the envelope still names the salon.
            var customers = await CallAsync(harness, "user-ravi", MethodOperations.Update, string.Empty, "/Messaging/GetCustomers", BusinessId);
            Assert.Equal(new[] { "cus-meena" }, customers["Data"].Select(user => user.Value<string>("UserId")));

            // Asking for biz-other while belonging to the salon must come back with Error set.
            var refused = await CallAsync(harness, "user-ravi", MethodOperations.Update, string.Empty, "/Messaging/GetCustomers", "biz-other");
            Assert.True(refused.Value<bool>("Error"));
        }

        [Fact]
        public async Task DeletingAConversationHidesItFromTheCallerAndItsSenderDeletesAMessageForEverybody()
        {
            await using var harness = await StartAsync();

            // Without a MessageId, the Delete hides the conversation from the caller alone. Only
            // ravi's member entry is flagged; the customer's entry and the message itself stay
            // undeleted.
            await CallAsync(harness, "user-ravi", MethodOperations.Delete, string.Empty, "/Messaging/MessagingData", new MessagingRequest { GroupId = "cus-meena,user-ravi", UserId = "user-ravi" });
            var message = Stored(harness);
            Assert.Equal((true, false, false), (Member(message, "user-ravi").Deleted, Member(message, "cus-meena").Deleted, message.Deleted));

            // With a MessageId and the caller as its sender, the message itself is flagged
            // deleted.
            await CallAsync(harness, "user-ravi", MethodOperations.Delete, string.Empty, "/Messaging/MessagingData", new MessagingRequest { GroupId = "cus-meena,user-ravi", MessageId = "msg-1", UserId = "user-ravi" });
            Assert.True(Stored(harness).Deleted);
        }

        [Fact]
        public async Task TheHubKeepsAMessagesPhotoAsAFileAndRefusesOneItCannotRead()
        {
            await using var harness = await StartAsync();
            // The SignalR client sends the session token from the access token provider when it
            // connects, so the hub sees the same user as the HTTP calls.
            await using var hub = new HubConnectionBuilder()
                .WithUrl(harness.Server.Url + "/hubs/messaging", options => options.AccessTokenProvider = () => Task.FromResult(harness.Server.Context.Tokens.IssueSessionToken("user-ravi")))
                .Build();
            await hub.StartAsync();

            // SendMessage returns the stored message. Its first media entry's MediaUrl now points
            // at a file the server serves, holding the three bytes decoded from the base64.
            var kept = await hub.InvokeAsync<MessageData>("SendMessage", Photo("msg-2", Convert.ToBase64String(new byte[] { 1, 2, 3 })));
            using var client = new HttpClient();
            Assert.Equal(new byte[] { 1, 2, 3 }, await client.GetByteArrayAsync(kept.MediaList[0].MediaUrl));

            // Text that is not valid base64 makes the hub throw HubException to the caller, and
            // msg-3 must not reach the store.
            await Assert.ThrowsAsync<HubException>(() => hub.InvokeAsync<MessageData>("SendMessage", Photo("msg-3", "not a photo")));
            Assert.DoesNotContain(harness.Server.Store.Typed<MessageData>(BusinessId), message => message.Id == "msg-3");
        }

        private static MessageData Photo(string id, string media)
        {
            // On the way in, MediaUrl carries the base64 image data rather than a link.
            return new MessageData
            {
                Id = id,
                BusinessId = BusinessId,
                GroupId = "cus-meena,user-ravi",
                MediaList = new List<MessageMedia> { new MessageMedia { MediaId = 1, MediaType = MediaTypes.Image, MediaUrl = media } },
                MessageUsers = new List<MessageUser> { new MessageUser { UserId = "user-ravi", Sender = true }, new MessageUser { UserId = "cus-meena", Customer = true } }
            };
        }

        private static MessageData Stored(JobHarness harness)
        {
            // Single fails the test if msg-1 was removed from the store instead of flagged.
            return harness.Server.Store.Typed<MessageData>(BusinessId).Single(message => message.Id == "msg-1");
        }

        private static MessageUser Member(MessageData message, string userId)
        {
            return message.MessageUsers.Single(user => user.UserId == userId);
        }

        /// <summary>
        /// A salon with its owner, a customer and the owner's message to the customer.
        /// </summary>
        private static async Task<JobHarness> StartAsync()
        {
            var harness = await JobHarness.StartServerAsync();
            harness.Seed(new BusinessEntity { Id = BusinessId, BusinessId = BusinessId, CompanyName = "Glow Salon", SubscriptionEndDate = DateTime.UtcNow.Date.AddDays(60) });
            harness.Seed(new UserProfile { Id = "user-ravi", BusinessId = BusinessId, FirstName = "Ravi", Active = true, Role = UserRoles.BranchAdmin });
            harness.Seed(new CustomerPass { Id = "pass-meena", BusinessId = BusinessId, CustomerId = "cus-meena", UserName = "Meena Iyer" });
            // msg-1 is from user-ravi, marked Sender, to cus-meena, marked Customer. Deleting by
            // MessageId acts on this seeded sender.
            harness.Seed(new MessageData
            {
                Id = "msg-1",
                BusinessId = BusinessId,
                UserId = "user-ravi",
                GroupId = "cus-meena,user-ravi",
                Message = "Your facial is at 4pm.",
                MessageUsers = new List<MessageUser> { new MessageUser { UserId = "user-ravi", Sender = true }, new MessageUser { UserId = "cus-meena", Customer = true } }
            });

            return harness;
        }

        /// <summary>
        /// Posts the data in the app's envelope, with its operation, and the user's session token,
        /// and answers the reply.
        /// </summary>
        private static async Task<JObject> CallAsync(JobHarness harness, string userId, MethodOperations operation, string operationType, string path, object data)
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", harness.Server.Context.Tokens.IssueSessionToken(userId));
            // Operation carries the enum name as text; OperationType is always empty in these
            // tests.
            var envelope = new JObject { ["BusinessId"] = BusinessId, ["Operation"] = operation.ToString(), ["OperationType"] = operationType, ["Data"] = JToken.FromObject(data) };
            var response = await client.PostAsync(harness.Server.Url + path, new StringContent(envelope.ToString(), Encoding.UTF8, "application/json"));

            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }
    }
}
