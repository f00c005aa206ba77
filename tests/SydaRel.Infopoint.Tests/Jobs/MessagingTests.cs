/*
 * Tests messaging through the app's Messages tab against a server started fresh for each test.
 * OpenMessages clears the app's locally kept messages, launches, logs in as the owner and opens
 * the tab. SeedSalon stores one business with two users, two customers and two conversations.
 * Results are checked both on screen and in the server's store, read by business id, where a
 * conversation is found by its GroupId: two participant ids joined by a comma. What the other user
 * does is made outside the app, with a SignalR hub connection and an HTTP post that carry a
 * session token issued by the server context. Files for the photo and document tests are written
 * into the harness's phone folders before launch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Views;
using SydaRel.Infopoint.Phone;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// Messaging: writing to customers from the Messages tab, picking them, forwarding, photos,
    /// and what another user of the business writes arriving on the open conversation.
    /// </summary>
    [Collection("Phone")]
    public class MessagingTests
    {
        /// <summary>
        /// Must match the seeded owner's MobileNumber for OpenMessages to log in.
        /// </summary>
        private const string OwnerMobile = "9876500011";

        /// <summary>
        /// A photo of two by two pixels (PNG).
        /// </summary>
        private static readonly byte[] Photo = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGNQaDgARAwQCgAkDgWBfAdHdAAAAABJRU5ErkJggg==");

        [Fact]
        public async Task AMessageWrittenInAConversationIsStoredAndAnEmptyOneIsNotSent()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness);
            var phone = OpenMessages(harness);
            // A conversation row is found by its last message text as a "tap" element, and tapping
            // it opens MessagingPage.
            phone.Tap(phone.WaitForText("Is Saturday 4pm free?").Find("Is Saturday 4pm free?", "tap"));
            phone.WaitForPage<MessagingPage>();
            // The message is typed only once an enabled Send button is on screen.
            phone.WaitUntil(now => now.Elements.Any(element => element.Kind == "button" && element.Text == "Send" && element.IsEnabled));
            phone.Type("Message", "Yes, 4pm is free.");
            phone.Tap("Send");
            // Two messages are expected: the seeded one and the one just sent. The store is polled
            // until the second arrives.
            phone.WaitUntil(_ => InMeenasConversation(harness).Count() == 2);
            // The new message is the one that is not the seeded msg-1. It must carry the typed
            // text, the same group, and the owner as UserId.
            var sent = InMeenasConversation(harness).Single(message => message.Id != "msg-1");
            Assert.Equal("Yes, 4pm is free.", sent.Message);
            Assert.Equal("cus-meena,user-ravi", sent.GroupId);
            Assert.Equal("user-ravi", sent.UserId);

            // With nothing written, send sends nothing (it starts a voice message instead).
            phone.WaitUntil(now => now.Elements.Any(element => element.Kind == "entry" && element.Text == "") && now.Elements.Any(element => element.Kind == "button" && element.Text == "Send" && element.IsEnabled));
            // The entry is empty now, so this tap must not store another message.
            phone.Tap("Send");
            // Waiting for Send to be enabled again lets the empty tap finish before the count is
            // checked.
            phone.WaitUntil(now => now.Elements.Any(element => element.Kind == "button" && element.Text == "Send" && element.IsEnabled));
            // Still only the seeded message and the first reply.
            Assert.Equal(2, InMeenasConversation(harness).Count());
        }

        [Fact]
        public async Task ANewConversationGoesToTheCustomerPickedFromTheBusinessCustomers()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness);
            var phone = OpenMessages(harness);

            // The first tappable element with empty text starts a new conversation, which opens an
            // empty MessagingPage.
            phone.Tap(phone.ReadScreen().Elements.First(element => element.Kind == "tap" && element.Text == ""));
            phone.WaitForPage<MessagingPage>();
            // The first tappable element on that page leads to the business's customers, where the
            // second seeded customer is picked.
            phone.Tap(phone.ReadScreen().Elements.First(element => element.Kind == "tap"));
            phone.Tap(phone.WaitForText("John Mathew").Find("John Mathew", "tap"));
            // Once picked, the customer's name shows twice. The last tappable element is then
            // tapped to go on, back to MessagingPage.
            phone.Tap(phone.WaitUntil(now => now.Elements.Count(element => element.Text == "John Mathew") == 2).Elements.Last(element => element.Kind == "tap"));
            phone.WaitForPage<MessagingPage>();
            phone.Type("Message", "Your colour is booked for Friday.");
            phone.Tap("Send");

            // The message counts as sent when its text shows and the entry has been cleared.
            phone.WaitUntil(now => now.Shows("Your colour is booked for Friday.") && now.Find("Message", "entry").Text == "");
            var sent = harness.Server.Store.Typed<MessageData>("biz-salon").Single(message => message.Message == "Your colour is booked for Friday.");
            // The new group puts the customer's id first and the owner's id second, the same order
            // as the seeded conversation.
            Assert.Equal("cus-john,user-ravi", sent.GroupId);
            // The picked customer is stored as a participant flagged Customer.
            Assert.True(sent.MessageUsers.Single(user => user.UserId == "cus-john").Customer);
        }

        [Fact]
        public async Task WhatAnotherUserWritesArrivesOnTheOpenConversation()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness);
            var phone = OpenMessages(harness);
            // The conversation with the other user is opened, so the owner's phone has it on
            // screen when her message comes in.
            phone.Tap(phone.WaitForText("Can you cover my 5pm client?").Find("Can you cover my 5pm client?", "tap"));
            phone.WaitForPage<MessagingPage>();

            // Asha writes from her own phone: her app's call to the messaging hub.
            await using var asha = new HubConnectionBuilder()
                .WithUrl(harness.Server.Url + "/hubs/messaging", options => options.AccessTokenProvider = () => Task.FromResult(harness.Server.Context.Tokens.IssueSessionToken("user-asha")))
                .Build();
            // The hub call needs a started connection. The token provider gives the other user's
            // session token.
            await asha.StartAsync();
            // InvokeAsync awaits the hub's result for SendMessage. The message is in the open
            // conversation's group and carries one image whose MediaUrl holds the photo's bytes as
            // base64.
            await asha.InvokeAsync<MessageData>("SendMessage", new MessageData
            {
                Id = "msg-asha-2",
                BusinessId = "biz-salon",
                GroupId = "user-asha,user-ravi",
                Message = "Thanks, she likes a short trim.",
                MessageDT = DateTime.UtcNow,
                MediaList = new List<MessageMedia> { new MessageMedia { MediaId = 1, MediaType = MediaTypes.Image, MediaUrl = Convert.ToBase64String(Photo), Width = 2, Height = 2 } },
                MessageUsers = new List<MessageUser>
                {
                    new MessageUser { UserId = "user-asha", Name = "Asha Menon", FirstName = "Asha", Sender = true },
                    new MessageUser { UserId = "user-ravi", Name = "Ravi Kumar", FirstName = "Ravi" }
                }
            });

            // Her photo is fetched from the server and shown.
            var screen = phone.WaitUntil(now => now.Shows("Thanks, she likes a short trim.") && now.Find("Photo", "label") != null && !now.Elements.Any(element => element.Kind == "progress"));
            // The earlier message still shows, so the new one is added to the conversation, not
            // shown in its place.
            Assert.True(screen.Shows("Can you cover my 5pm client?"));
            // The phone stays on MessagingPage when the message arrives.
            Assert.IsType<MessagingPage>(screen.Page);
        }

        [Fact]
        public async Task WhenTheOtherUserReadsTheConversationTheSendersTicksTurnGreen()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness);
            var phone = OpenMessages(harness);
            phone.Tap(phone.WaitForText("Can you cover my 5pm client?").Find("Can you cover my 5pm client?", "tap"));
            phone.WaitForPage<MessagingPage>();
            phone.Type("Message", "Yes, I will.");
            phone.Tap("Send");
            // The sent message's double-tick label is kept so its colour can be read again later.
            var ticks = phone.WaitUntil(now => now.Shows("Yes, I will.") && now.Find("Message", "entry").Text == "").Find("\u2713\u2713", "label");
            // Before the other user has seen the conversation, the ticks are silver.
            Assert.Equal(Xamarin.Forms.Color.Silver, phone.Run(() => ((Xamarin.Forms.Label)ticks.Target).TextColor));

            // Asha opens the conversation on her phone: her app marks it seen.
            using var client = new System.Net.Http.HttpClient();
            // The post is made as the other user, with a bearer session token issued for her id.
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", harness.Server.Context.Tokens.IssueSessionToken("user-asha"));
            // The body names an Update of type SeenAt, with the group, the reader's id and the
            // time she saw it.
            var seen = new Newtonsoft.Json.Linq.JObject { ["Operation"] = "Update", ["OperationType"] = "SeenAt", ["Data"] = Newtonsoft.Json.Linq.JObject.FromObject(new MessagingRequest { GroupId = "user-asha,user-ravi", UserId = "user-asha", SeenAt = DateTime.UtcNow }) };
            (await client.PostAsync(harness.Server.Url + "/Messaging/MessagingData", new System.Net.Http.StringContent(seen.ToString(), System.Text.Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();

            // The ticks the test kept turn LimeGreen on the owner's open conversation without any
            // action on the phone.
            phone.WaitUntil(_ => phone.Run(() => ((Xamarin.Forms.Label)ticks.Target).TextColor) == Xamarin.Forms.Color.LimeGreen);
        }

        [Fact]
        public async Task APhotoFromThePhoneIsKeptByTheServerAndShownInTheConversation()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness);
            // The photo is written as style.png into the phone's camera folder before launch. That
            // file is what picking Photo below gives.
            var camera = System.IO.Path.Combine(harness.Folder, "phone", "camera");
            System.IO.Directory.CreateDirectory(camera);
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(camera, "style.png"), Photo);
            var phone = OpenMessages(harness);
            phone.Tap(phone.WaitForText("Is Saturday 4pm free?").Find("Is Saturday 4pm free?", "tap"));
            phone.WaitForPage<MessagingPage>();

            // "+" opens the attachment choices and "Photo" takes the picture.
            phone.Tap("+");
            phone.Tap("Photo");
            // An image element on screen is the picked photo waiting to be sent.
            phone.WaitUntil(now => now.Elements.Any(element => element.Kind == "image"));
            phone.Tap("Send");

            // After sending, the conversation shows a "Photo" label and the preview image is gone.
            phone.WaitUntil(now => now.Find("Photo", "label") != null && !now.Elements.Any(element => element.Kind == "image"));
            // Only the new message has exactly one media item, since both seeded messages have
            // empty media lists.
            var sent = harness.Server.Store.Typed<MessageData>("biz-salon").Single(message => message.MediaList?.Count == 1);
            var address = sent.MediaList[0].MediaUrl;
            // Unlike the base64 sent through the hub, a photo sent from the phone is stored as an
            // address on the server under /messaging/media/.
            Assert.StartsWith(harness.Server.Url + "/messaging/media/", address);
            using var client = new System.Net.Http.HttpClient();
            // Downloading that address must give back the exact bytes written to the camera
            // folder.
            Assert.Equal(Photo, await client.GetByteArrayAsync(address));
        }

        [Fact]
        public async Task ADocumentFromThePhoneIsKeptByTheServerUnderItsKindAndShownByItsName()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness);
            // A small file with a .pdf name and PDF header text is put in the phone's files folder
            // before launch, for the Document choice to pick.
            var files = System.IO.Path.Combine(harness.Folder, "phone", "files");
            System.IO.Directory.CreateDirectory(files);
            System.IO.File.WriteAllText(System.IO.Path.Combine(files, "price-list.pdf"), "%PDF-1.4 prices");
            var phone = OpenMessages(harness);
            phone.Tap(phone.WaitForText("Is Saturday 4pm free?").Find("Is Saturday 4pm free?", "tap"));
            phone.WaitForPage<MessagingPage>();

            phone.Tap("+");
            phone.Tap("Document");
            // As with the photo, an image element stands for the picked attachment until it is
            // sent.
            phone.WaitUntil(now => now.Elements.Any(element => element.Kind == "image"));
            phone.Tap("Send");

            var screen = phone.WaitUntil(now => now.Find("price-list.pdf", "label") != null && !now.Elements.Any(element => element.Kind == "image"));
            // A document shows by its file name, never with the "Photo" label.
            Assert.Null(screen.Find("Photo", "label"));
            var sent = harness.Server.Store.Typed<MessageData>("biz-salon").Single(message => message.MediaList?.Count == 1);
            // The stored address keeps the file's .pdf extension.
            Assert.EndsWith(".pdf", sent.MediaList[0].MediaUrl);
        }

        [Fact]
        public async Task AMessageForwardedToAnotherCustomerStartsTheirConversation()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness);
            var phone = OpenMessages(harness);
            phone.Tap(phone.WaitForText("Is Saturday 4pm free?").Find("Is Saturday 4pm free?", "tap"));
            phone.WaitForPage<MessagingPage>();

            // Tapping the message inside the open conversation brings up its actions, Forward
            // among them.
            phone.Tap(phone.WaitForText("Is Saturday 4pm free?").Find("Is Saturday 4pm free?", "tap"));
            phone.Tap("Forward");
            // The Forward Message list shows the business's customers, and the second customer is
            // picked from it.
            phone.Tap(phone.WaitForText("Forward Message").Find("John Mathew", "tap"));
            // As with a new conversation, the name shows twice once picked, and the last tappable
            // element confirms.
            phone.Tap(phone.WaitUntil(now => now.Elements.Count(element => element.Text == "John Mathew") == 2).Elements.Last(element => element.Kind == "tap"));

            phone.WaitForPage<MessagingPage>();
            // The forwarded message starts the group of the second customer and the owner. The
            // store is polled until it exists.
            phone.WaitUntil(_ => harness.Server.Store.Typed<MessageData>("biz-salon").Any(message => message.GroupId == "cus-john,user-ravi"));
            var forwarded = harness.Server.Store.Typed<MessageData>("biz-salon").Single(message => message.GroupId == "cus-john,user-ravi");
            Assert.Equal("Is Saturday 4pm free?", forwarded.Message);
            // The forward is sent by the owner, not by the customer who wrote the original.
            Assert.Equal("user-ravi", forwarded.MessageUsers.Single(user => user.Sender).UserId);
        }

        [Fact]
        public async Task AConversationIsMutedAndDeletedFromTheMessagesTab()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness);
            var phone = OpenMessages(harness);

            // Each conversation's row is followed by its delete and mute buttons.
            phone.Tap(ButtonsOf(phone.WaitForText("Is Saturday 4pm free?"), "Is Saturday 4pm free?")[1]);
            // The second button is mute. The owner's participant entry on the message becomes
            // Muted on the server.
            phone.WaitUntil(_ => Ravi(harness, "msg-1").Muted);

            // The test waits until every element is enabled again after muting, then taps the
            // first button, delete, which asks for confirmation.
            phone.Tap(ButtonsOf(phone.WaitUntil(now => now.Elements.All(element => element.IsEnabled)), "Is Saturday 4pm free?")[0]);
            phone.WaitForDialog();
            phone.Answer("Yes");
            phone.WaitUntil(now => !now.Shows("Is Saturday 4pm free?"));
            // Deleting marks the owner's participant entry Deleted, and the row leaves the tab.
            Assert.True(Ravi(harness, "msg-1").Deleted);
        }

        /// <summary>
        /// Finds the two image buttons that come after a conversation's row in screen order, by
        /// element Number. If the row is not on screen, Find gives null and reading its Number
        /// throws.
        /// </summary>
        private static List<ScreenElement> ButtonsOf(Screen screen, string conversation)
        {
            var row = screen.Find(conversation, "tap");

            return screen.Elements.Where(element => element.Kind == "image-button" && element.Number > row.Number).Take(2).ToList();
        }

        /// <summary>
        /// Each call reads the store again, so polling with it sees newly stored messages.
        /// </summary>
        private static IEnumerable<MessageData> InMeenasConversation(JobHarness harness)
        {
            return harness.Server.Store.Typed<MessageData>("biz-salon").Where(message => message.GroupId == "cus-meena,user-ravi");
        }

        /// <summary>
        /// Ravi's part of a stored message.
        /// </summary>
        private static MessageUser Ravi(JobHarness harness, string messageId)
        {
            // Single throws unless the message and the owner's entry in it exist exactly once.
            return harness.Server.Store.Typed<MessageData>("biz-salon").Single(message => message.Id == messageId).MessageUsers.Single(user => user.UserId == "user-ravi");
        }

        /// <summary>
        /// The owner logged in on the phone, on the Messages tab (with none of an earlier test's
        /// messages, which a new app process would not have).
        /// </summary>
        private static StandInPhone OpenMessages(JobHarness harness)
        {
            // The app's local message list is static and would carry over between tests in one
            // process, so it is emptied before each launch.
            LocalSettings.Messages.Clear();
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", OwnerMobile);
            // The tab is chosen only once the phone's MainPage is the app's main page.
            phone.WaitUntil(_ => phone.Run(() => Xamarin.Forms.Application.Current.MainPage) is MainPage);
            phone.Tab("Messages");

            return phone;
        }

        /// <summary>
        /// A salon in India with one branch, its owner and another user, two customers, the first
        /// customer's message to the owner and the other user's message to the owner.
        /// </summary>
        private static void SeedSalon(JobHarness harness)
        {
            // Subscription ends 60 days ahead, well clear of the end, and login is by OTP.
            harness.Seed(new BusinessEntity
            {
                Id = "biz-salon",
                BusinessId = "biz-salon",
                CompanyName = "Glow Salon",
                Category = BusinessCategories.Salon,
                Currency = "INR",
                AuthMode = AuthModes.OTP,
                TrialEndDate = DateTime.UtcNow.AddDays(-30),
                SubscriptionEndDate = DateTime.UtcNow.Date.AddDays(60),
                BranchLocations = new List<BranchLocation> { new BranchLocation { BranchId = "br-main", BranchName = "Main Road", CountryCode = "+91" } },
                Tiers = new List<Tier> { new Tier { Name = "Silver", Default = true } }
            });
            // Both users are active BranchAdmins of the same branch. The first is the owner the
            // tests log in as.
            harness.Seed(new UserProfile { Id = "user-ravi", BusinessId = "biz-salon", BranchId = "br-main", CountryCode = "+91", MobileNumber = OwnerMobile, UserName = "Ravi Kumar", FirstName = "Ravi", Active = true, Role = UserRoles.BranchAdmin });
            harness.Seed(new UserProfile { Id = "user-asha", BusinessId = "biz-salon", BranchId = "br-main", CountryCode = "+91", MobileNumber = "9876500022", UserName = "Asha Menon", FirstName = "Asha", Active = true, Role = UserRoles.BranchAdmin });
            harness.Seed(new CustomerPass { Id = "pass-meena", BusinessId = "biz-salon", CustomerId = "cus-meena", UserName = "Meena Iyer", CountryCode = "+91", MobileNumber = "9000000001", TierName = "Silver" });
            // The second customer has no conversation yet. The new-conversation and forwarding
            // tests pick it.
            harness.Seed(new CustomerPass { Id = "pass-john", BusinessId = "biz-salon", CustomerId = "cus-john", UserName = "John Mathew", CountryCode = "+91", MobileNumber = "9000000002", TierName = "Silver" });
            // The customer's conversation with the owner, 20 minutes old.
            harness.Seed(new MessageData
            {
                Id = "msg-1",
                BusinessId = "biz-salon",
                CompanyName = "Glow Salon",
                UserId = "cus-meena",
                GroupId = "cus-meena,user-ravi",
                Message = "Is Saturday 4pm free?",
                MessageDT = DateTime.UtcNow.AddMinutes(-20),
                MediaList = new List<MessageMedia>(),
                MessageUsers = new List<MessageUser>
                {
                    new MessageUser { UserId = "cus-meena", Name = "Meena Iyer", FirstName = "Meena", Sender = true, Customer = true },
                    new MessageUser { UserId = "user-ravi", Name = "Ravi Kumar", FirstName = "Ravi" }
                },
                Sent = true
            });
            // The other user's conversation with the owner, 10 minutes old, which the hub and seen
            // tests open.
            harness.Seed(new MessageData
            {
                Id = "msg-asha-1",
                BusinessId = "biz-salon",
                CompanyName = "Glow Salon",
                UserId = "user-asha",
                GroupId = "user-asha,user-ravi",
                Message = "Can you cover my 5pm client?",
                MessageDT = DateTime.UtcNow.AddMinutes(-10),
                MediaList = new List<MessageMedia>(),
                MessageUsers = new List<MessageUser>
                {
                    new MessageUser { UserId = "user-asha", Name = "Asha Menon", FirstName = "Asha", Sender = true },
                    new MessageUser { UserId = "user-ravi", Name = "Ravi Kumar", FirstName = "Ravi" }
                },
                Sent = true
            });
        }
    }
}
