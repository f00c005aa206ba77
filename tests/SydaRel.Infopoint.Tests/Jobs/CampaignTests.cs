/*
 * Drives the Campaigns tab end to end on a launched phone against the harness's server: each test
 * seeds a salon through SeedSalon, logs the owner in with a saved login, works the screens by
 * visible text and element kind, then checks what the screen shows and what the server's store and
 * outbox hold. The first two tests build a campaign on AddCampaignPage, save it as a draft and
 * approve it. The third seeds active campaigns and checks their offers on the payment page reached
 * through SellMeenaAShampoo, as the second also does after approving. The fourth ends, filters and
 * deletes. NewCampaign and CheckBefore find controls by their position next to a label, so they
 * depend on the order in which the screen numbers its elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Views;
using SydaRel.Infopoint.Phone;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// The Campaigns tab's jobs: a new campaign with its products, segment and creative, approved and
    /// sent; ending one, deleting another and filtering the list.
    /// </summary>
    [Collection("Phone")]
    public class CampaignTests
    {
        /// <summary>
        /// SeedSalon gives the owner's profile this mobile number, and each test logs in with it
        /// under "+91".
        /// </summary>
        private const string OwnerMobile = "9876500011";

        [Fact]
        public async Task ANewCampaignWithTwoProductsASegmentAndACreativeIsApprovedAndSentToItsSegment()
        {
            // await using calls the harness's DisposeAsync when the test leaves this scope, also
            // when an assertion throws.
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness);
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", OwnerMobile);
            phone.Tab("Campaigns");
            // Waiting for the seeded Diwali Glow campaign makes sure the list has loaded before
            // the add icon is looked for.
            phone.WaitForText("Diwali Glow");
            NewCampaign(phone);

            // The name is left empty: the page keeps Save off.
            Assert.False(phone.ReadScreen().Find("Save", "button").IsEnabled);
            phone.Type("Name", "Monsoon Care");
            // The page's first date control is the start and its last the end: the campaign runs
            // from tomorrow to eight days from today.
            phone.SetDate(phone.ReadScreen().FindAll("").First(e => e.Kind == "date").Number, DateTime.Today.AddDays(1));
            phone.SetDate(phone.ReadScreen().FindAll("").Last(e => e.Kind == "date").Number, DateTime.Today.AddDays(8));
            // CheckBefore takes the element numbered just before the SMS label, which is the
            // channel's check box.
            phone.Tap(CheckBefore(phone.ReadScreen(), "SMS"));
            phone.Tap("( ) Buy");
            phone.Tap("( ) Points");

            phone.Tap("Select Product");
            // The product picker opens as its own page; the next wait makes sure its list is
            // filled before the first pick.
            phone.WaitForPage<SydaRel.Infopoint.Mobile.Views.Campaigns.SelectProductsPage>();
            phone.WaitForText("Hair Oil");
            phone.Tap("Hair Oil");
            // A search hides the first pick; it is kept all the same.
            var search = phone.ReadScreen().FindAll("").First(e => e.Kind == "entry");
            phone.Type(search, "Shampoo");
            phone.Enter(search);
            // Waiting until Hair Oil disappears proves the search has filtered the list before the
            // next pick is tapped.
            phone.WaitUntil(screen => !screen.Shows("Hair Oil"));
            phone.Tap("Herbal Shampoo");
            phone.Tap("Select");
            // The count reads 2 even though one pick is off the filtered list.
            phone.WaitForText("2 Products Selected");
            // These two taps of the first "+" give the OfferValue of 2 asserted after saving.
            phone.Tap("+");
            phone.Tap("+");
            // Gold's check box adds the tier segment that is saved with Value "2", Gold's level in
            // SeedSalon.
            phone.Tap(CheckBefore(phone.ReadScreen(), "Gold"));

            phone.Tap(phone.ReadScreen().Find("Creative", "button"));
            phone.WaitForPage<CreativePage>();
            // The creative page takes its HTML through Post as a JSON-quoted string; back on
            // AddCampaignPage the creative is saved as HTML, as asserted below.
            phone.Post("\"<p>Double points this monsoon</p>\"");
            phone.WaitForPage<AddCampaignPage>();
            // WaitUntil returns the first screen on which Save is enabled, and the button is taken
            // from that same screen.
            phone.Tap(phone.WaitUntil(screen => screen.Find("Save", "button").IsEnabled).Find("Save", "button"));
            Assert.Contains("Save this campaign?", phone.WaitForDialog().Text);
            phone.Answer("Ok");

            phone.WaitForPage<CampaignsPage>();
            phone.WaitForText("Monsoon Care");
            // Campaigns are read per business id; Single also proves that only one campaign
            // carries the new name.
            var saved = harness.Server.Store.Typed<Campaign>("biz-salon").Single(c => c.Name == "Monsoon Care");
            Assert.Equal(CampaignStatus.Draft, saved.Status);
            // Products are compared by code and sorted, so picking order does not matter: Hair Oil
            // is OI1 and Herbal Shampoo is SH1.
            Assert.Equal(new[] { "OI1", "SH1" }, saved.ProductsX.Select(p => p.Value).OrderBy(v => v));
            Assert.Equal("2", saved.Segments.Single(s => s.Type == CampaignSegmentTypes.Tier).Value);
            Assert.True(saved.CreativeIsHtml);
            Assert.Equal("<p>Double points this monsoon</p>", saved.Creative);
            Assert.Equal(2m, saved.OfferValue);

            // Approve on the list row opens the campaign on AddCampaignPage again, where a second
            // Approve button takes the decision.
            phone.Tap("Approve");
            phone.WaitForPage<AddCampaignPage>();
            // The "?.IsEnabled == true" test counts a screen that lacks the button as not ready
            // yet, instead of throwing.
            phone.Tap(phone.WaitUntil(screen => screen.Find("Approve", "button")?.IsEnabled == true).Find("Approve", "button"));
            Assert.Contains("Approve this campaign?", phone.WaitForDialog().Text);
            phone.Answer("Ok");
            phone.WaitForPage<CampaignsPage>();
            phone.WaitForText("Approved");

            // The object read before approval still holds Draft, so the store is read again.
            Assert.Equal(CampaignStatus.Approved, harness.Server.Store.Typed<Campaign>("biz-salon").Single(c => c.Name == "Monsoon Care").Status);
            // Only the Gold tier's customer gets it, by SMS and push.
            var sent = harness.Server.Outbox.Where(m => m.Text.StartsWith("Monsoon Care")).ToList();
            // The recipient is "+91" joined to 9000000001, the Gold customer's number in
            // SeedSalon.
            Assert.Contains(sent, m => m.Channel == "sms" && m.Recipient == "+919000000001");
            // The Silver customer must appear neither by a number ending in 9000000002, whatever
            // its prefix, nor by its customer id.
            Assert.DoesNotContain(sent, m => m.Recipient.EndsWith("9000000002") || m.Recipient == "cus-suresh");
        }

        [Fact]
        public async Task ALocalityCampaignsOfferIsTakenAtPaymentFromACustomerOfThatLocality()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness);
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", OwnerMobile);
            phone.Tab("Campaigns");
            phone.WaitForText("Diwali Glow");

            // Spend ₹1 or more, get 5% off, for the customers of Adyar.
            NewCampaign(phone);
            // Only the start date is set; the end keeps the value the page gives it.
            phone.Type("Name", "Adyar Week");
            phone.SetDate(phone.ReadScreen().FindAll("").First(e => e.Kind == "date").Number, DateTime.Today.AddDays(1));
            // The first "+" on the page is the spend amount's, and one tap makes it ₹1.
            phone.Tap(phone.ReadScreen().Elements.First(e => e.Kind == "button" && e.Text == "+"));
            // Discount, the percent offer, is ticked already.
            for (var percent = 0; percent < 5; percent++)
            {
                // The last "+" is the offer's, and five taps make it 5%.
                phone.Tap(phone.ReadScreen().Elements.Last(e => e.Kind == "button" && e.Text == "+"));
            }
            // Adyar's check box adds the locality segment. SeedSalon gives Adyar one customer, at
            // Gold level.
            phone.Tap(CheckBefore(phone.ReadScreen(), "Adyar"));
            phone.Tap(phone.WaitUntil(screen => screen.Find("Save", "button").IsEnabled).Find("Save", "button"));
            phone.WaitForDialog();
            phone.Answer("Ok");
            phone.WaitForPage<CampaignsPage>();
            // The row's Approve is found on the screen that first shows the new campaign.
            phone.Tap(phone.WaitForText("Adyar Week").Find("Approve"));
            phone.Tap(phone.WaitUntil(screen => screen.Find("Approve", "button")?.IsEnabled == true).Find("Approve", "button"));
            phone.WaitForDialog();
            phone.Answer("Ok");
            phone.WaitForText("Approved");

            // A day on, the campaign's start has come; a draft copy for Adyar is not offered.
            var week = harness.Server.Store.Typed<Campaign>("biz-salon").Single(c => c.Name == "Adyar Week");
            // Moving the start back a day makes the campaign live at payment, and the first Seed
            // stores that change.
            week.Start = DateTime.UtcNow.AddDays(-1);
            harness.Seed(week);
            // The same object is reused after the first Seed: with a new Id, name and Draft status
            // it is seeded again as a second campaign with the same offer and locality. Changing
            // it before the first Seed would leave the approved campaign's start unchanged.
            week.Id = "camp-adyar-draft";
            week.Name = "Adyar Draft";
            week.Status = CampaignStatus.Draft;
            harness.Seed(week);

            // Meena of Adyar buys a shampoo on a new start of the app.
            phone = harness.Launch(fingerprint: true);
            SellMeenaAShampoo(phone);
            // The campaign's offer takes 5% off the ₹250.00 shampoo on the payment page; a tap on its
            // row declines it, and a second tap takes it again.
            Assert.False(phone.WaitUntil(screen => screen.Page is PaymentPage && screen.Shows("Adyar Week · Discount 5% · ₹12.50") && screen.Shows("Amount due 237.50")).Shows("Adyar Draft"));
            // The offer's row is the first "item" whose text starts with the campaign name.
            phone.Tap(phone.ReadScreen().Elements.First(e => e.Kind == "item" && e.Text.StartsWith("Adyar Week")));
            // Declined, the row shows "-" in place of the amount and 250.00 is due again.
            phone.WaitUntil(screen => screen.Shows("Adyar Week · Discount 5% · -") && screen.Shows("Amount due 250.00"));
            phone.Tap(phone.ReadScreen().Elements.First(e => e.Kind == "item" && e.Text.StartsWith("Adyar Week")));
            phone.WaitUntil(screen => screen.Shows("Adyar Week · Discount 5% · ₹12.50") && screen.Shows("Amount due 237.50"));
        }

        [Fact]
        public async Task AFreeCampaignsRewardAddedAtPaymentEarnsNoPoints()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness);
            // Gold earns a point per ₹10; double points on every bill, and a hair oil free with it.
            var salon = harness.Server.Store.Typed<BusinessEntity>("biz-salon").Single();
            // Level "2" is Gold, the tier of the Adyar customer. A ratio of 10 gives one point per
            // ₹10 in the numbers checked below.
            salon.Tiers.Single(t => t.Level == "2").PointsEarnRatio = 10;
            salon.Tiers.Single(t => t.Level == "2").PointsRedemptionRatio = 10;
            // Seeding the changed entity again stores the new ratios before the phone launches.
            harness.Seed(salon);
            // Double Points is a multiplier of 2 with no products or segments, live since
            // yesterday.
            harness.Seed(new Campaign
            {
                Id = "camp-double", BusinessId = "biz-salon", BranchId = "br-main", Name = "Double Points", Status = CampaignStatus.Active,
                Start = DateTime.UtcNow.AddDays(-1), End = DateTime.UtcNow.AddDays(9), Type = CampaignTypes.Operational, OfferType = OfferTypes.Multiplier, OfferValue = 2,
                ProductsX = new List<CampaignProduct>(), ProductsY = new List<CampaignProduct>(), Segments = new List<CampaignSegment>()
            });
            // Free Oil offers one Hair Oil (prd-oil, ₹180) free and has no X products or segments.
            harness.Seed(new Campaign
            {
                Id = "camp-oil", BusinessId = "biz-salon", BranchId = "br-main", Name = "Free Oil", Status = CampaignStatus.Active,
                Start = DateTime.UtcNow.AddDays(-1), End = DateTime.UtcNow.AddDays(9), Type = CampaignTypes.Operational, OfferType = OfferTypes.Free, YQuantity = 1,
                ProductsX = new List<CampaignProduct>(), Segments = new List<CampaignSegment>(),
                ProductsY = new List<CampaignProduct> { new CampaignProduct { Category = CampaignProductCategories.Product, Value = "prd-oil", Description = "Hair Oil" } }
            });
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", OwnerMobile);

            SellMeenaAShampoo(phone);
            Assert.Contains("Add the free items", phone.WaitForDialog().Message);
            // Answering Yes puts the free oil on the bill.
            phone.Answer("Yes");
            // The oil is taken off at its own price of 180.00, so 250 + 180 − 180 leaves 250.00
            // due.
            var screen = phone.WaitUntil(s => s.Shows("-180.00") && s.Shows("Amount due 250.00"));

            // The double points the visit is booked with count only the ₹250.00 paid for: 25 points, doubled.
            var payment = (SydaRel.Infopoint.Mobile.ViewModels.PaymentPageViewModel)screen.Page.BindingContext;
            // 250 / 10 = 25 points, doubled to 50. If the free oil were counted, (250 + 180) / 10
            // × 2 would give 86.
            Assert.Equal(50m, phone.Run(() => payment.Offers.Single(o => o.Name == "Double Points").OfferTotal));
        }

        [Fact]
        public async Task ALiveCampaignEndsADraftIsDeletedAndTheListFiltersByStatusAndName()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness);
            // A draft SpendXGetY campaign (spend 500, get 50 cash back, by push) that starts in
            // two days and has four creative lines.
            harness.Seed(new Campaign
            {
                Id = "camp-draft", BusinessId = "biz-salon", BranchId = "br-main", Name = "Spring Draft", Status = CampaignStatus.Draft,
                Start = DateTime.Today.AddDays(2), End = DateTime.Today.AddDays(9), Channels = "Push", Type = CampaignTypes.SpendXGetY,
                XValue = 500, OfferType = OfferTypes.Cash, OfferValue = 50, YQuantity = 1,
                ProductsX = new List<CampaignProduct>(), ProductsY = new List<CampaignProduct>(), Segments = new List<CampaignSegment>(),
                CreativeLine1 = "Spend 500", CreativeLine2 = "in the next 7 days and", CreativeLine3 = "Get 50", CreativeLine4 = "cash back"
            });
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", OwnerMobile);
            phone.Tab("Campaigns");
            // The draft, for no more than one product, shows its first creative line once.
            Assert.Single(phone.WaitForText("Spring Draft").FindAll("Spend 500"));

            // The first End on the list is tapped; the store check below shows that it ended the
            // seeded Diwali Glow campaign.
            phone.Tap("End");
            Assert.Contains("End this campaign?", phone.WaitForDialog().Text);
            phone.Answer("Ok");
            phone.WaitForText("Ended");
            Assert.Equal(CampaignStatus.Ended, harness.Server.Store.Typed<Campaign>("biz-salon").Single(c => c.Id == "camp-diwali").Status);

            // The status chips (before the list): only the ended campaign under Ended; then the search.
            phone.Tap("Ended");
            // Under the Ended chip the draft is hidden and the ended campaign stays.
            Assert.True(phone.WaitUntil(screen => !screen.Shows("Spring Draft")).Shows("Diwali Glow"));
            phone.Tap("All");
            var all = phone.WaitForText("Spring Draft");
            // The first entry on the list screen is its search box, and the element numbered after
            // it is tapped to run the search.
            phone.Type(all.FindAll("").First(e => e.Kind == "entry").Number, "spring");
            phone.Tap(all.FindAll("").First(e => e.Kind == "entry").Number + 1);
            // The lower-case "spring" still finds "Spring Draft" and hides the other campaign.
            Assert.True(phone.WaitUntil(screen => !screen.Shows("Diwali Glow")).Shows("Spring Draft"));

            // Delete on the row opens AddCampaignPage, whose own Delete button asks for
            // confirmation.
            phone.Tap("Delete");
            phone.WaitForPage<AddCampaignPage>();
            phone.Tap(phone.WaitUntil(screen => screen.Find("Delete", "button")?.IsEnabled == true).Find("Delete", "button"));
            Assert.Contains("Delete this campaign?", phone.WaitForDialog().Text);
            phone.Answer("Ok");
            phone.WaitForPage<CampaignsPage>();
            phone.WaitUntil(screen => !screen.Shows("Spring Draft"));
            // The draft must be gone from the store, not just hidden from the list.
            Assert.DoesNotContain(harness.Server.Store.Typed<Campaign>("biz-salon"), c => c.Id == "camp-draft");
        }

        private static void NewCampaign(StandInPhone phone)
        {
            // The new-campaign button is the navigation bar's icon after the title.
            var screen = phone.ReadScreen();
            // The last "Campaigns" label is taken as the page title, so any earlier element with
            // that text, such as the tab, is passed over.
            var title = screen.FindAll("Campaigns").Last(e => e.Kind == "label");
            // The screen indexes its elements by Number, so the title's Number plus one is the
            // icon drawn right after it.
            phone.Tap(screen[title.Number + 1]);
            phone.WaitForPage<AddCampaignPage>();
        }

        /// <summary>
        /// The check box drawn just before its label.
        /// </summary>
        /// <summary>
        /// The Customers tab, Meena's row, a herbal shampoo added to her cart, then Payment.
        /// </summary>
        private static void SellMeenaAShampoo(StandInPhone phone)
        {
            phone.Tab("Customers");
            // The customer search is found by its placeholder text on the screen that WaitForPage
            // returns.
            var search = phone.WaitForPage<CustomersPage>().Find("Name or Phone Number", "entry");
            phone.Type(search, "Meena");
            // The element numbered right after the search entry is tapped to run the search.
            phone.Tap(search.Number + 1);
            phone.Tap(phone.WaitForText("Meena Iyer").Find("Meena Iyer"));
            phone.Tap(phone.WaitForText("Herbal Shampoo").Find("Herbal Shampoo"));
            // Add is tapped only once it is enabled, after the shampoo has been picked.
            phone.Tap(phone.WaitUntil(s => s.Find("Add", "button")?.IsEnabled == true).Find("Add", "button"));
            phone.Tap(phone.WaitUntil(s => s.Find("Payment", "button")?.IsEnabled == true).Find("Payment", "button"));
        }

        /// <summary>
        /// Elements are numbered in drawing order, so the label's Number minus one is the control
        /// drawn just before it, here a check box.
        /// </summary>
        private static ScreenElement CheckBefore(Screen screen, string label)
        {
            return screen[screen.Find(label, "label").Number - 1];
        }

        /// <summary>
        /// A salon in India with one branch, its owner, Silver and Gold tiers with a customer each,
        /// three products and a live campaign for the Silver tier.
        /// </summary>
        private static void SeedSalon(JobHarness harness)
        {
            // The business record holds the branch, its invoice label, the two tiers and the Adyar
            // locality.
            harness.Seed(new BusinessEntity
            {
                Id = "biz-salon",
                BusinessId = "biz-salon",
                CompanyName = "Glow Salon",
                Category = BusinessCategories.Salon,
                Currency = "INR",
                AuthMode = AuthModes.OTP,
                TrialEndDate = DateTime.UtcNow.AddDays(-30),
                SubscriptionEndDate = DateTime.UtcNow.AddDays(60),
                BranchLocations = new List<BranchLocation> { new BranchLocation { BranchId = "br-main", BranchName = "Main Road", CountryCode = "+91", InvoiceLabels = new List<InvoiceLabel> { new InvoiceLabel { Description = "INV1", Active = true } } } },
                Tiers = new List<Tier>
                {
                    new Tier { Name = "Silver", Level = "1", Default = true, CustomerCount = 1 },
                    new Tier { Name = "Gold", Level = "2", CustomerCount = 1 }
                }
                ,
                Localities = new List<Locality> { new Locality { Name = "Adyar", Tiers = new List<LocalityTier> { new LocalityTier { Level = "2", CustomerCount = 1 } } } }
            });
            // The branch admin who logs in; the number is OwnerMobile.
            harness.Seed(new UserProfile
            {
                Id = "user-ravi",
                BusinessId = "biz-salon",
                BranchId = "br-main",
                CountryCode = "+91",
                MobileNumber = OwnerMobile,
                UserName = "Ravi Kumar",
                FirstName = "Ravi",
                Active = true,
                Role = UserRoles.BranchAdmin
            });
            // Gold and in Adyar: the customer the Gold campaign must reach, and the buyer in the
            // payment tests.
            harness.Seed(new CustomerPass { Id = "pass-meena", BusinessId = "biz-salon", CustomerId = "cus-meena", UserName = "Meena Iyer", CountryCode = "+91", MobileNumber = "9000000001", TierName = "Gold", TierLevel = "2", Locality = "Adyar" });
            // Silver and in no locality: this customer must get neither the Gold campaign nor the
            // Adyar offer.
            harness.Seed(new CustomerPass { Id = "pass-suresh", BusinessId = "biz-salon", CustomerId = "cus-suresh", UserName = "Suresh Nair", CountryCode = "+91", MobileNumber = "9000000002", TierName = "Silver", TierLevel = "1" });
            // The ₹250 shampoo is the bill in the payment tests, and the ₹180 oil is the free
            // item.
            harness.Seed(new Product { Id = "prd-shampoo", BusinessId = "biz-salon", Code = "SH1", ShortDesc = "Herbal Shampoo", Description = "Herbal Shampoo", Price = 250, Default = true });
            harness.Seed(new Product { Id = "prd-oil", BusinessId = "biz-salon", Code = "OI1", ShortDesc = "Hair Oil", Description = "Hair Oil", Price = 180 });
            harness.Seed(new Product { Id = "prd-comb", BusinessId = "biz-salon", Code = "CB1", ShortDesc = "Wooden Comb", Description = "Wooden Comb", Price = 90 });
            // Diwali Glow has been live for two days for Silver (level 1). It is the first text
            // the list tests wait for and the campaign the last test ends.
            harness.Seed(new Campaign { Id = "camp-diwali", BusinessId = "biz-salon", BranchId = "br-main", Name = "Diwali Glow", Start = DateTime.UtcNow.AddDays(-2), End = DateTime.UtcNow.AddDays(10), Status = CampaignStatus.Active, Segments = new List<CampaignSegment> { new CampaignSegment { Type = CampaignSegmentTypes.Tier, Value = "1" } } });
        }
    }
}
