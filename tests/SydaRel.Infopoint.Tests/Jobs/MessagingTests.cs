using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Views;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// Messaging: writing to a customer from the Messages tab.
    /// </summary>
    [Collection("Phone")]
    public class MessagingTests
    {
        private const string OwnerMobile = "9876500011";

        [Fact]
        public async Task AMessageWrittenInAConversationIsStoredAndAnEmptyOneIsNotSent()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness);
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", OwnerMobile);

            phone.WaitUntil(_ => phone.Run(() => Xamarin.Forms.Application.Current.MainPage) is MainPage);
            phone.Tab("Messages");
            phone.Tap(phone.WaitForText("Is Saturday 4pm free?").Find("Is Saturday 4pm free?", "tap"));
            phone.WaitForPage<MessagingPage>();
            phone.WaitUntil(now => now.Elements.Any(element => element.Kind == "button" && element.Text == "Send" && element.IsEnabled));
            phone.Type("Message", "Yes, 4pm is free.");
            phone.Tap("Send");
            phone.WaitUntil(_ => harness.Server.Store.Typed<MessageData>("biz-salon").Count() == 2);
            var sent = harness.Server.Store.Typed<MessageData>("biz-salon").Single(message => message.Id != "msg-1");
            Assert.Equal("Yes, 4pm is free.", sent.Message);
            Assert.Equal("cus-meena,user-ravi", sent.GroupId);
            Assert.Equal("user-ravi", sent.UserId);

            // With nothing written, send sends nothing (it starts a voice message instead).
            phone.WaitUntil(now => now.Elements.Any(element => element.Kind == "entry" && element.Text == "") && now.Elements.Any(element => element.Kind == "button" && element.Text == "Send" && element.IsEnabled));
            phone.Tap("Send");
            phone.WaitUntil(now => now.Elements.Any(element => element.Kind == "button" && element.Text == "Send" && element.IsEnabled));
            Assert.Equal(2, harness.Server.Store.Typed<MessageData>("biz-salon").Count());
        }

        /// <summary>
        /// A salon in India with one branch, its owner, a customer and the customer's message to
        /// the owner.
        /// </summary>
        private static void SeedSalon(JobHarness harness)
        {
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
            harness.Seed(new UserProfile { Id = "user-ravi", BusinessId = "biz-salon", BranchId = "br-main", CountryCode = "+91", MobileNumber = OwnerMobile, UserName = "Ravi Kumar", FirstName = "Ravi", Active = true, Role = UserRoles.BranchAdmin });
            harness.Seed(new CustomerPass { Id = "pass-meena", BusinessId = "biz-salon", CustomerId = "cus-meena", UserName = "Meena Iyer", CountryCode = "+91", MobileNumber = "9000000001", TierName = "Silver" });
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
        }
    }
}
