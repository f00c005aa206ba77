/*
 * Runs the app on a StandInPhone against a JobHarness server, driving it by taps and typing, then
 * reads the server's store to check what was saved. Each test starts its own harness, seeds a
 * garage through SeedGarage and the plan fixtures, launches the phone and logs in with SavedLogin
 * before acting. The private helpers wrap recurring screen sequences: creating a plan, adding a
 * benefit, choosing its items, saving, checking a customer out and opening her plans. Most of them
 * end by waiting for the page they land on, so the next step reads a settled screen. The Phone
 * collection keeps these tests from running in parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Views;
using SydaRel.Infopoint.Mobile.Views.AMC;
using SydaRel.Infopoint.Phone;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// The AMC plans' jobs: setting up plans with their benefits and items (a business of category
    /// All) and approving one, selling one for a customer's vehicle and taking the cash, and seeing a customer's plans
    /// and the visits that redeemed a benefit (an automobile business).
    /// </summary>
    [Collection("Phone")]
    public class AMCTests
    {
        /// <summary>
        /// The branch, the owner and the customer all use +1. OwnerMobile is the owner's number in
        /// SeedGarage, so logging in with it reaches the garage as its branch admin.
        /// </summary>
        private const string CountryCode = "+1";
        private const string OwnerMobile = "5550001118";

        [Fact]
        public async Task TwoPlansAreSetUpWithTheirBenefitsAndItems()
        {
            // await using disposes the harness when the test ends, whether it passes or fails.
            await using var harness = await JobHarness.StartServerAsync();
            SeedGarage(harness, BusinessCategories.All);
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, OwnerMobile);
            phone.Tab("Settings");
            // WaitForText returns the screen once the text shows, and Find picks the element to
            // tap from that same screen.
            phone.Tap(phone.WaitForText("AMC Plan Setup").Find("AMC Plan Setup"));

            // Gold Care gets a 10% item discount on two spares and a free wash. Silver Care gets
            // one discount on the filter.
            NewPlan(phone, "Gold Care", "5000");
            NewBenefit(phone, "Engine oil discount", free: false, "Spares");
            // Nothing chosen yet: the lookup says so.
            phone.Tap(phone.ReadScreen().Find("Selected Items", "button"));
            Assert.Contains("No products selected.", phone.WaitForDialog().Text);
            phone.Answer("Ok");
            ChooseItems(phone, "Engine Oil", "Oil Filter");
            SaveBenefit(phone);
            NewBenefit(phone, "Free car wash", free: true, "Services");
            ChooseItems(phone, "Car Wash");
            SaveBenefit(phone);
            SavePlan(phone);

            NewPlan(phone, "Silver Care", "2500");
            NewBenefit(phone, "Filter discount", free: false, "Spares");
            ChooseItems(phone, "Oil Filter");
            SaveBenefit(phone);
            SavePlan(phone);

            // Waiting for the second plan on the list ensures its save is done before the store is
            // read.
            phone.WaitForText("Silver Care");
            // Ordered by name, so Gold Care comes first whatever order the store returns.
            var plans = harness.Server.Store.Typed<AMCPlan>("biz-garage").OrderBy(p => p.Name).ToList();
            Assert.Equal(new[] { "Gold Care", "Silver Care" }, plans.Select(p => p.Name));
            // Plans saved from setup start unapproved; approval is the separate step tested below.
            Assert.All(plans, p => Assert.Equal(AMCPlanStatus.NotApproved, p.Status));
            // Tapping "Anna Nagar" in NewPlan picks the one branch, br-main.
            Assert.All(plans, p => Assert.Equal(new[] { "br-main" }, p.ApplicableBranches));
            var gold = plans[0];
            Assert.Equal(new[] { "Engine oil discount", "Free car wash" }, gold.Benefits.Select(b => b.Description));
            // The items keep the order they were tapped in.
            Assert.Equal(new[] { "prd-oil", "prd-filter" }, gold.Benefits[0].Items.Select(i => i.ItemId));
            // 10 is the value typed into the Edit dialog in NewBenefit.
            Assert.Equal(10m, gold.Benefits[0].BenefitValue);
            // The "Services" radio maps to ServiceItemType.Service, and the Free radio to
            // AMCBenefitType.Free.
            Assert.Equal(ServiceItemType.Service, gold.Benefits[1].BenefitApplicableFor);
            Assert.Equal(AMCBenefitType.Free, gold.Benefits[1].BenefitType);
            Assert.Equal("prd-wash", gold.Benefits[1].Items.Single().ItemId);
        }

        [Fact]
        public async Task APlanIsSoldForACustomersVehicleAndPaidInCash()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedGarage(harness, BusinessCategories.Automobile);
            harness.Seed(Plan());
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, OwnerMobile);

            phone.Tap(phone.WaitForText("AMC Plans").Find("AMC Plans", "button"));
            phone.WaitForPage<AMCPlanCheckoutPage>();
            // Typing and pressing Enter searches customers. Picking Kavya lists her car, and
            // picking the car lists the plans.
            phone.Type("Select Customer", "Kavya");
            phone.Enter("Select Customer");
            phone.Tap(phone.WaitForText("Kavya Raman").Find("Kavya Raman"));
            phone.Tap(phone.WaitForText("TN01AB1234").Find("TN01AB1234"));
            phone.Tap(phone.WaitForText("Gold Care").Find("Gold Care"));
            // Plan() sets no tax, so the amount due is the price, 5000, shown with grouping as
            // 5,000.00.
            phone.Tap(phone.WaitForText("Amount due 5,000.00").Find("Book", "button"));
            phone.Tap(phone.WaitForText("Cash").Find("Cash", "button"));
            phone.WaitForText("Receipt");

            var visit = harness.Server.Store.Typed<CustomerVisit>("biz-garage").Single();
            Assert.True(visit.Paid);
            // The whole price was taken as cash.
            Assert.Equal(5000m, visit.CashPayment);
            var sold = harness.Server.Store.Typed<CustomerAMCPlan>("biz-garage").Single();
            Assert.Equal(("pass-kavya", "plan-gold", "TN01AB1234"), (sold.CustomerPassId, sold.PlanId, sold.VehicleNumber));
            // One year from the start, less a day: a start on the 15th ends on the 14th of the
            // same month a year later.
            Assert.Equal(sold.StartDT.AddYears(1).AddDays(-1), sold.EndDT);
            // Each benefit starts with all its redemptions: 2 for the oil discount and 4 for the
            // wash.
            Assert.Equal(new[] { 2, 4 }, sold.Benefits.Select(b => b.RemainingRedemptions));
            // The customer's pass points to the newly sold plan.
            Assert.Equal(sold.Id, harness.Server.Store.Typed<CustomerPass>("biz-garage").Single().RecentCustomerAMCPlanId);
        }

        [Fact]
        public async Task AVisitPaidWithAPlansBenefitShowsOnTheCustomersBenefits()
        {
            await using var harness = await JobHarness.StartServerAsync();
            // recentPlanId links Kavya's pass to cap-kavya, the seeded plan's id. The plan runs
            // from ten days ago to 355 days ahead, so it is in force today.
            SeedGarage(harness, BusinessCategories.Automobile, recentPlanId: "cap-kavya");
            harness.Seed(CustomerPlan(DateTime.UtcNow.Date.AddDays(355)));
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, OwnerMobile);

            // The customer's row checks out; the one car of the branch's type is taken.
            CheckOutKavya(phone);
            // For each item: tap it, wait for Add to be enabled, add it, then wait for the Add
            // button to leave the screen before the next one.
            foreach (var item in new[] { "Engine Oil", "Car Wash" })
            {
                phone.Tap(phone.WaitForText(item).Find(item));
                phone.Tap(phone.WaitUntil(s => s.Find("Add", "button")?.IsEnabled == true).Find("Add", "button"));
                phone.WaitUntil(s => s.Find("Add", "button") == null);
            }

            // Oil 450 plus wash 300 makes 750 before the benefits.
            phone.Tap(phone.WaitUntil(s => s.Shows("750.00")).Find("Payment", "button"));

            // The plan's 10% on engine oil and its free car wash are applied as the page opens.
            Assert.Contains("Add the free items", phone.WaitForDialog().Message);
            phone.Answer("Yes");
            // 750 less 10% of the oil (45) and the whole wash (300) is 405.
            var screen = phone.WaitForText("Amount due 405.00");
            Assert.True(screen.Shows("Gold Care - Engine oil discount"));
            phone.Tap(screen.Find("Book", "button"));
            phone.Tap(phone.WaitForText("Cash").Find("Cash", "button"));
            phone.WaitForText("Receipt");

            var visit = harness.Server.Store.Typed<CustomerVisit>("biz-garage").Single();
            var oil = harness.Server.Store.Typed<CustomerAMCPlan>("biz-garage").Single().Benefits[0];
            // One of the oil discount's two redemptions has been used.
            Assert.Equal(1, oil.RemainingRedemptions);
            // The redemption records the visit, the oil's price of 450 and the 45 taken off it.
            Assert.Equal((visit.Id, 450m, 45m), (oil.Redemptions.Single().VisitId, oil.Redemptions.Single().TotalPrice, oil.Redemptions.Single().DiscountPrice));
            var wash = harness.Server.Store.Typed<CustomerAMCPlan>("biz-garage").Single().Benefits[1];
            // The wash has four less one remaining, and its whole 300 was taken off.
            Assert.Equal((3, 300m), (wash.RemainingRedemptions, wash.Redemptions.Single().DiscountPrice));

            // A second launch on the same harness, without logging in again, reads the plan back
            // through the customer's screens.
            var phoneAgain = harness.Launch(fingerprint: true);
            OpenPlans(phoneAgain);
            phoneAgain.Tap(phoneAgain.WaitForText("Gold Care").Find("Gold Care"));
            var benefits = phoneAgain.WaitForPage<CustomerBenefitsPage>();
            Assert.True(benefits.Shows("TN01AB1234") && benefits.Shows("Free car wash"));

            phoneAgain.Tap(benefits.Find("Engine oil discount"));
            // Tapping the oil benefit waits for 405, the visit's amount due, to show.
            phoneAgain.WaitForText("405");
        }

        [Fact]
        public async Task AFreeBenefitWithAFlatOfferLeavesNothingDue()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedGarage(harness, BusinessCategories.Automobile, recentPlanId: "cap-kavya");
            harness.Seed(CustomerPlan(DateTime.UtcNow.Date.AddDays(355)));
            // $50 off any bill, for every customer.
            harness.Seed(new Campaign
            {
                Id = "camp-flat", BusinessId = "biz-garage", BranchId = "br-main", Name = "Flat Fifty", Status = CampaignStatus.Active, Anonymous = true,
                Start = DateTime.UtcNow.AddDays(-1), End = DateTime.UtcNow.AddDays(9), Type = CampaignTypes.Operational, OfferType = OfferTypes.Cash, OfferValue = 50,
                ProductsX = new List<CampaignProduct>(), ProductsY = new List<CampaignProduct>(), Segments = new List<CampaignSegment>()
            });
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, OwnerMobile);

            CheckOutKavya(phone);
            phone.Tap(phone.WaitForText("Car Wash").Find("Car Wash"));
            phone.Tap(phone.WaitUntil(s => s.Find("Add", "button")?.IsEnabled == true).Find("Add", "button"));
            // The wash alone is 300.
            phone.Tap(phone.WaitUntil(s => s.Shows("300.00")).Find("Payment", "button"));

            // The wash is free, so the flat offer has nothing left to take off.
            Assert.Contains("Add the free items", phone.WaitForDialog().Message);
            phone.Answer("Yes");
            // 300 less its free 300 is 0; a further 50 would go below zero, and the amount due
            // stays at 0.00.
            phone.WaitUntil(s => s.Shows("-300.00") && s.Shows("Amount due 0.00"));
        }

        [Fact]
        public async Task APlanThatStartsLaterReadsAsQueuedOnTheCustomersPlans()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedGarage(harness, BusinessCategories.Automobile, recentPlanId: "cap-kavya");
            var queued = CustomerPlan(DateTime.UtcNow.Date.AddDays(375));
            // Starting ten days ahead and ending 375 days ahead gives a 365-day plan that has not
            // begun yet.
            queued.StartDT = DateTime.UtcNow.Date.AddDays(10);
            harness.Seed(queued);
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, OwnerMobile);

            var plans = OpenPlans(phone);
            // The page text is the failure message, so a failure shows what was on screen.
            Assert.True(plans.Shows("Starts From") && !plans.Shows("Ended on"), plans.Text);
        }

        [Fact]
        public async Task APlatformAdminApprovesAPlan()
        {
            // The number given to StartServerAsync is +1 followed by the mobile used to log in
            // below.
            await using var harness = await JobHarness.StartServerAsync("+15550001111");
            SeedGarage(harness, BusinessCategories.All);
            var plan = Plan();
            plan.Status = AMCPlanStatus.NotApproved;
            harness.Seed(plan);
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, "5550001111");
            // Taps the Anna Nagar branch on the screen that lists Speed Motors.
            phone.Tap(phone.WaitForText("Speed Motors").Find("Anna Nagar"));
            // Waits until the app's MainPage, read through phone.Run, is a MainPage.
            phone.WaitUntil(_ => phone.Run(() => Xamarin.Forms.Application.Current.MainPage) is MainPage);
            phone.Tab("Settings");
            phone.Tap(phone.WaitForText("AMC Plan Setup").Find("AMC Plan Setup"));

            // The plan's first option is Approve, its second Edit.
            var row = phone.WaitForText("NotApproved");
            // Reversed and skipping one, this is the row's second-to-last tap target, which leads
            // to AMCPlanSetupPage for the plan.
            phone.Tap(row.Elements.Where(e => e.Kind == "tap").Reverse().Skip(1).First());
            phone.Tap(phone.WaitForPage<AMCPlanSetupPage>().Find("Approve", "button"));
            Assert.Contains("Approve this AMC plan?", phone.WaitForDialog().Text);
            phone.Answer("Ok");
            Assert.Contains("The AMC plan Gold Care has been approved.", phone.WaitForDialog().Text);
            phone.Answer("Ok");

            phone.WaitForPage<AMCPlansPage>();
            phone.WaitForText("Approved");
            // The store holds the one plan, now Approved.
            Assert.Equal(AMCPlanStatus.Approved, harness.Server.Store.Typed<AMCPlan>("biz-garage").Single().Status);
        }

        private static void NewPlan(StandInPhone phone, string name, string price)
        {
            var list = phone.WaitForPage<AMCPlansPage>();
            // The element numbered right after the "AMC Plans" label opens a blank
            // AMCPlanSetupPage.
            phone.Tap(list[list.Find("AMC Plans", "label").Number + 1]);
            phone.WaitForPage<AMCPlanSetupPage>();
            phone.Type("Name", name);
            // Every plan made here has a duration of 1 and a tax of 18%.
            phone.Type("Duration", "1");
            phone.Type("Price", price);
            phone.Type("Tax %", "18");
            phone.Tap("Anna Nagar");
            phone.Type("Terms and Conditions", "One vehicle for a year.");
        }

        private static void NewBenefit(StandInPhone phone, string description, bool free, string appliesTo)
        {
            // The "+" button opens AMCBenefitSetupPage for a new benefit.
            phone.Tap(phone.ReadScreen().Find("+", "button"));
            phone.WaitForPage<AMCBenefitSetupPage>();
            phone.Type("Description", description);
            if (free)
            {
                phone.Tap(phone.ReadScreen().Find("Free", "radio"));
            }
            else
            {
                // Edit opens a dialog whose entry starts at 0. 10 is typed there and confirmed
                // with Ok, then By Item is chosen.
                phone.Tap("Edit");
                phone.Type(phone.ReadScreen().FindAll("").First(e => e.Kind == "entry" && e.Text == "0"), "10");
                phone.Tap(phone.ReadScreen().Find("Ok", "button"));
                phone.Tap(phone.ReadScreen().Find("By Item", "radio"));
            }

            // Two redemptions for a discount and four for a free benefit, as in Plan().
            phone.Type("Number of Redemptions", free ? "4" : "2");
            phone.Tap(phone.ReadScreen().Find(appliesTo, "radio"));
            // Items opens the lookup, so ChooseItems must follow.
            phone.Tap("Items");
            phone.WaitForPage<AMCItemsLookupPage>();
        }

        private static void ChooseItems(StandInPhone phone, params string[] items)
        {
            // The lookup loads the products as it opens: search again until they are listed.
            var search = phone.ReadScreen().FindAll("").First(e => e.Kind == "search");
            // Only the first item is checked. While it is not listed, each poll submits the search
            // again.
            phone.WaitUntil(screen => screen.Shows(items[0]) || phone.Enter(search) == null);
            foreach (var item in items)
            {
                phone.Tap(phone.ReadScreen().Find(item));
            }

            // Ok returns the chosen items to the benefit page.
            phone.Tap(phone.ReadScreen().Find("Ok", "button"));
            phone.WaitForPage<AMCBenefitSetupPage>();
        }

        private static void SaveBenefit(StandInPhone phone)
        {
            // Waits for Save to be enabled, taps it, and answers the confirmation before the plan
            // page returns.
            phone.Tap(phone.WaitUntil(screen => screen.Find("Save", "button").IsEnabled).Find("Save", "button"));
            Assert.Contains("Save the changes?", phone.WaitForDialog().Text);
            phone.Answer("Ok");
            phone.WaitForPage<AMCPlanSetupPage>();
        }

        private static void SavePlan(StandInPhone phone)
        {
            // Saving a plan brings two dialogs, a confirmation and then the saved notice, and both
            // are answered Ok before the list returns.
            phone.Tap(phone.WaitUntil(screen => screen.Find("Save", "button").IsEnabled).Find("Save", "button"));
            Assert.Contains("Save this AMC plan?", phone.WaitForDialog().Text);
            phone.Answer("Ok");
            Assert.Contains("Changes saved.", phone.WaitForDialog().Text);
            phone.Answer("Ok");
            phone.WaitForPage<AMCPlansPage>();
        }

        /// <summary>
        /// An approved plan of a year: 10% off engine oil twice, four free car washes.
        /// </summary>
        private static AMCPlan Plan()
        {
            // ben-oil and ben-wash are the benefit ids that CustomerPlan copies into a sold plan.
            return new AMCPlan
            {
                Id = "plan-gold", BusinessId = "biz-garage", Name = "Gold Care", DurationType = AMCDurationType.Years, PlanDuration = 1,
                Status = AMCPlanStatus.Approved, Active = true, Price = 5000, ApplicableBranches = new List<string> { "br-main" },
                Benefits = new List<AMCPlanBenefit>
                {
                    new AMCPlanBenefit { BenefitId = "ben-oil", Description = "Engine oil discount", BenefitType = AMCBenefitType.DiscountPercentage, BenefitValue = 10, MaximumNoOfRedemptions = 2,
                        BenefitApplicableFor = ServiceItemType.Spare, ApplicableBenefitClassificationType = ClassificationType.Item, Items = new List<AMCServiceItem> { new AMCServiceItem { ItemId = "prd-oil", Name = "Engine Oil" } } },
                    new AMCPlanBenefit { BenefitId = "ben-wash", Description = "Free car wash", BenefitType = AMCBenefitType.Free, MaximumNoOfRedemptions = 4,
                        BenefitApplicableFor = ServiceItemType.Service, ApplicableBenefitClassificationType = ClassificationType.Item, Items = new List<AMCServiceItem> { new AMCServiceItem { ItemId = "prd-wash", Name = "Car Wash" } } }
                }
            };
        }

        /// <summary>
        /// The Customers tab, Kavya's row, then its last action: her AMC plans.
        /// </summary>
        /// <summary>
        /// The Customers tab, Kavya's row, Check Out, and yes to the one car of the branch's type.
        /// </summary>
        private static void CheckOutKavya(StandInPhone phone)
        {
            phone.Tab("Customers");
            // The search entry is found by its text, and the element numbered right after it is
            // tapped to run the search.
            var search = phone.WaitForPage<CustomersPage>().Find("Vehicle Number or Name or Phone Number", "entry");
            phone.Type(search, "Kavya");
            phone.Tap(search.Number + 1);
            phone.Tap(phone.WaitForText("Kavya Raman").Find("Kavya Raman"));
            // Check Out on Kavya's row opens a dialog about her car, which is answered Yes.
            phone.Tap(phone.WaitForText("Check Out").Find("Check Out"));
            phone.WaitForDialog();
            phone.Answer("Yes");
        }

        private static Screen OpenPlans(StandInPhone phone)
        {
            phone.Tab("Customers");
            var search = phone.WaitForPage<CustomersPage>().Find("Vehicle Number or Name or Phone Number", "entry");
            phone.Type(search, "Kavya");
            phone.Tap(search.Number + 1);
            // The last tap target on Kavya's row opens her AMC plans.
            phone.Tap(phone.WaitForText("Kavya Raman").Elements.Last(e => e.Kind == "tap"));
            phone.WaitForPage<CustomerAMCPlansPage>();
            // Returns the plans screen once Gold Care is listed.
            return phone.WaitForText("Gold Care");
        }

        /// <summary>
        /// Kavya's Gold Care for her car, from ten days ago to the given end, every benefit unused.
        /// </summary>
        private static CustomerAMCPlan CustomerPlan(DateTime end)
        {
            // Each plan benefit becomes a customer benefit with every redemption remaining. Items
            // is the same list object as in the fresh Plan(), which no other caller holds.
            return new CustomerAMCPlan
            {
                Id = "cap-kavya", BusinessId = "biz-garage", CustomerId = "cus-kavya", CustomerPassId = "pass-kavya", PlanId = "plan-gold",
                PlanName = "Gold Care", VehicleNumber = "TN01AB1234", StartDT = DateTime.UtcNow.Date.AddDays(-10), EndDT = end,
                Benefits = Plan().Benefits.Select(b => new CustomerBenefit { BenefitId = b.BenefitId, Description = b.Description, BenefitType = b.BenefitType, BenefitValue = b.BenefitValue,
                    BenefitApplicableFor = b.BenefitApplicableFor, ApplicableBenefitClassificationType = b.ApplicableBenefitClassificationType, Items = b.Items,
                    MaximumNoOfRedemptions = b.MaximumNoOfRedemptions, RemainingRedemptions = b.MaximumNoOfRedemptions, IsActive = true }).ToList()
            };
        }

        /// <summary>
        /// A USA garage with one branch, its owner, two spares and a service, and a customer with a car.
        /// </summary>
        private static void SeedGarage(JobHarness harness, BusinessCategories category, string recentPlanId = null)
        {
            // Id and BusinessId are both biz-garage, the key the tests read the store by.
            harness.Seed(new BusinessEntity
            {
                Id = "biz-garage", BusinessId = "biz-garage", CompanyName = "Speed Motors", Category = category, Currency = "USD", AuthMode = AuthModes.OTP,
                TrialEndDate = DateTime.UtcNow.AddDays(30),
                BranchLocations = new List<BranchLocation> { new BranchLocation
                {
                    // The branch's vehicle type matches Kavya's car, a four-wheeler.
                    BranchId = "br-main", BranchName = "Anna Nagar", CountryCode = CountryCode, Country = "US", VehicleType = VehicleTypes.FourWheeler,
                    InvoiceLabels = new List<InvoiceLabel> { new InvoiceLabel { Description = "Invoice", Active = true } }
                } }
            });
            // The owner logs in with OwnerMobile and is branch admin of br-main.
            harness.Seed(new UserProfile
            {
                Id = "user-arun", BusinessId = "biz-garage", BranchId = "br-main", CountryCode = CountryCode, MobileNumber = OwnerMobile,
                UserName = "Arun Prakash", FirstName = "Arun", Active = true, Role = UserRoles.BranchAdmin
            });
            // The prices 450, 200 and 300 drive the totals in the visit tests.
            harness.Seed(new Product { Id = "prd-oil", BusinessId = "biz-garage", Code = "EO1", ShortDesc = "Engine Oil", Description = "Engine Oil 1L", Price = 450, Default = true });
            harness.Seed(new Product { Id = "prd-filter", BusinessId = "biz-garage", Code = "OF1", ShortDesc = "Oil Filter", Description = "Oil Filter", Price = 200 });
            harness.Seed(new Product { Id = "prd-wash", BusinessId = "biz-garage", Code = "WS1", ShortDesc = "Car Wash", Description = "Car Wash", Price = 300, Service = true, Default = true });
            // recentPlanId, when given, is stored as the pass's most recent plan; otherwise it
            // stays null.
            harness.Seed(new CustomerPass
            {
                Id = "pass-kavya", BusinessId = "biz-garage", CustomerId = "cus-kavya", UserName = "Kavya Raman", CountryCode = CountryCode,
                MobileNumber = "5550002218", RecentCustomerAMCPlanId = recentPlanId,
                VehicleDetails = new List<VehicleDetails> { new VehicleDetails { Number = "TN01AB1234", Make = "Maruti", Model = "Swift", VehicleType = VehicleTypes.FourWheeler, VehicleInsuranceDetails = new VehicleInsuranceDetails() } }
            });
        }
    }
}
