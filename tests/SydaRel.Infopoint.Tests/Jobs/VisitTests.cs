/*
 * Drives jobcards and visits through the phone: raising a jobcard from the dashboard or the
 * customer list, on a phone and on a tablet, then editing it and checking it out. It also covers
 * the direct checkout choice and a salon's list of checked-in customers. Most tests seed through
 * SeedGarage, which VisitListTests also uses, then log the owner in. After the phone steps they
 * read the saved visit back from the server's store and check the message outbox. Relaunching the
 * phone mid-test starts the app afresh on the same store.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
    /// Visits and jobcards of an automobile service centre, on the phone against the server
    /// stand-in.
    /// </summary>
    [Collection("Phone")]
    public class VisitTests
    {
        /// <summary>
        /// This must match the id that VisitListTests uses when it reads back a jobcard seeded
        /// through SeedGarage.
        /// </summary>
        private const string BusinessId = "biz-garage";
        private const string OwnerMobile = "9876500013";

        [Fact]
        public async Task AJobcardIsOpenedForTheCustomersVehicleWithItsItemsPhotoAndChecklist()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedGarage(harness);
            var phone = harness.Launch(fingerprint: true);
            // A small image file is written into the harness folder's phone camera directory
            // before login. The Take Photo step later expects one image path under /photos/.
            File.WriteAllBytes(Path.Combine(harness.Folder, "phone", "camera", "front.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            SavedLogin.LogIn(harness, "+91", OwnerMobile);

            // From the dashboard to the customer, and on to the check-in of the only vehicle.
            phone.Tap(phone.WaitForText("Raise Job Card").Find("Raise Job Card", "button"));
            phone.WaitForText("Vehicle Number or Name or Phone Number");
            phone.Type("Vehicle Number or Name or Phone Number", "arjun");
            phone.Enter("Vehicle Number or Name or Phone Number");
            phone.WaitForText("Arjun Rao");
            phone.Tap("Arjun Rao");
            phone.WaitForPage<AutomobileCheckInPage>();
            // It waits until the check-in has filled in the customer's only vehicle and loaded the
            // technician for the advisor picker.
            var screen = phone.WaitUntil(s => s.FindField("Vehicle Number", "entry")?.Text == "KA01AB1234" && s.Shows("Sunil"));
            Assert.Equal("KA01AB1234", screen.FindField("Vehicle Number", "entry", "editor").Text);
            Assert.Equal("Arjun", screen.FindField("Name", "entry", "editor").Text);

            // With the customer's request empty and no items the jobcard cannot be saved yet.
            Assert.False(screen.Find("Save", "button").IsEnabled);

            // An item found by lookup and one by its scanned barcode, the customer's request, a job type, the service advisor, a photo.
            phone.Tap(screen.Find("Products", "button"));
            phone.WaitForText("Search here...");
            // The single letter "e" matches both seeded parts.
            phone.Type("Search here...", "e");
            phone.Enter("Search here...");
            phone.WaitForText("Brake Pads");
            phone.Tap("Brake Pads");
            phone.Tap(phone.ReadScreen().Find("Ok", "button"));
            screen = phone.WaitUntil(s => s.Shows("Brake Pads") && s.Page is AutomobileCheckInPage);
            phone.Tap(screen.Find("Scan QR Code", "button"));
            phone.WaitForPage<BarcodePage>();
            // EO200 is the Engine Oil part's code, so the scan adds that item beside the one from
            // the lookup.
            phone.Scan("EO200");
            screen = phone.WaitUntil(s => s.Shows("Brake Pads") && s.Shows("Engine Oil") && s.Page is AutomobileCheckInPage);
            phone.Type(screen.FindField("Customers Request", "entry", "editor"), "Brakes squeal");
            // The job type's tick box sits two elements before its label.
            phone.Tap(screen.Elements[screen.Find("A/C", "label").Number - 2]);
            phone.Pick("Service Advisor", "Sunil");
            phone.Tap(screen.Find("Take Photo", "button"));
            phone.WaitUntil(s => s.Elements.Any(e => e.Kind == "image" && e.Text.Contains("/photos/")));

            phone.Tap(phone.ReadScreen().Find("Save", "button"));
            Assert.Contains("saved", phone.WaitForDialog().Text, StringComparison.OrdinalIgnoreCase);
            phone.Answer("Ok");

            // SeedGarage seeds no visits, so the saved jobcard is the only one.
            var jobcard = harness.Server.Store.Typed<CustomerVisit>(BusinessId).Single();
            Assert.Equal("cus-arjun", jobcard.CustomerId);
            // A chosen service advisor makes the new jobcard Assigned.
            Assert.Equal(VisitStatuses.Assigned.ToString(), jobcard.Status);
            Assert.Equal(VisitType.Jobcard, jobcard.VisitType);
            Assert.Equal("KA01AB1234", jobcard.VehicleDetails.Number);
            Assert.Equal(new[] { "Brake Pads", "Engine Oil" }, jobcard.ServiceItems.Select(i => i.Description).OrderBy(d => d));
            // 1800 + 324 + 600 + 108 = 2832: both parts with their 18% tax.
            Assert.Equal(1800m + 1800m * 0.18m + 600m + 600m * 0.18m, jobcard.PaymentAmount);
            Assert.Contains("A/C", jobcard.VehicleServiceDetails.JobTypes);
            Assert.Equal("Brakes squeal", jobcard.VehicleServiceDetails.CustomerRequest);
            Assert.Equal("user-tech", jobcard.VehicleServiceDetails.TechnicianId);
            Assert.Single(jobcard.VehicleServiceDetails.ImageUrls);
            // The customer is sent a message to the +91 number that names the vehicle.
            Assert.Contains(harness.Server.Outbox, m => m.Recipient == "+919000000013" && m.Text.Contains("KA01AB1234"));
        }

        [Fact]
        public async Task AJobcardOpenedAndCheckedOutShowsWhenItWasOpenedAndClosedOnItsDetails()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedGarage(harness);
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", OwnerMobile);

            phone.Tap(phone.WaitForText("Raise Job Card").Find("Raise Job Card", "button"));
            phone.Type(phone.WaitForText("Vehicle Number or Name or Phone Number").FindField("Vehicle Number or Name or Phone Number", "entry"), "arjun");
            phone.Enter("Vehicle Number or Name or Phone Number");
            phone.Tap(phone.WaitForText("Arjun Rao").Find("Arjun Rao"));
            var screen = phone.WaitUntil(s => s.Page is AutomobileCheckInPage && s.FindField("Vehicle Number", "entry")?.Text == "KA01AB1234");
            phone.Tap(screen.Find("Products", "button"));
            phone.Type(phone.WaitForText("Search here...").FindField("Search here...", "entry"), "e");
            phone.Enter("Search here...");
            phone.Tap(phone.WaitForText("Brake Pads").Find("Brake Pads"));
            phone.Tap(phone.ReadScreen().Find("Ok", "button"));
            // The picker is found only after the added item shows, so the page has redrawn and the
            // picker field belongs to the current screen.
            phone.Pick(phone.WaitUntil(s => s.Shows("Brake Pads") && s.Page is AutomobileCheckInPage).FindField("Service Advisor", "picker"), "Sunil");
            phone.Tap(phone.WaitUntil(s => s.Shows("Brake Pads") && s.Page is AutomobileCheckInPage).Find("Save", "button"));
            phone.WaitForDialog();
            phone.Answer("Ok");

            // A new start on the dashboard: the jobcard's details (its next service is in 60 days), Edit, then its check-out.
            phone = harness.Launch(fingerprint: true);
            phone.Tap(JobcardTests.OpenDetails(phone, 61).Find("Edit", "button"));
            phone.Tap(phone.WaitUntil(s => s.Page is AutomobileCheckInPage && s.Shows("Brake Pads")).Find("Check Out", "button"));
            phone.WaitForPage<PaymentPage>();

            var jobcard = harness.Server.Store.Typed<CustomerVisit>(BusinessId).Single();
            // Opening and checking out record a start location and then an end location, in that
            // order.
            Assert.Equal(new[] { ServiceLocationTypes.ServiceStartLocation, ServiceLocationTypes.ServiceEndLocation }, jobcard.ServiceLocations.Select(l => l.ServiceLocationType));
            // The service advisor, left as it was on the edit, is still the jobcard's.
            Assert.Equal(("user-tech", "Sunil Tech"), (jobcard.VehicleServiceDetails.TechnicianId, jobcard.VehicleServiceDetails.TechnicianName));
            phone = harness.Launch(fingerprint: true);
            screen = JobcardTests.OpenDetails(phone, 61);
            // The expected date is formatted through phone.Run with GetLocalDateString, matching
            // the details page.
            var today = phone.Run(() => DateTime.Now.GetLocalDateString());
            // The two elements after the jobcard number are the opened and closed dates. Both are
            // today.
            Assert.Equal(new[] { today, today }, screen.Elements.SkipWhile(e => e.Text != "JC00001").Skip(1).Take(2).Select(e => e.Text));
        }

        [Fact]
        public async Task AnAutomobileCustomerIsOfferedAJobcardOrADirectCheckout()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedGarage(harness);
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", OwnerMobile);

            phone.WaitForText("Raise Job Card");
            phone.Tab("Customers");
            phone.Type("Vehicle Number or Name or Phone Number", "9000000013");
            phone.Enter("Vehicle Number or Name or Phone Number");
            phone.WaitForText("Arjun Rao");
            phone.Tap("Arjun Rao");
            phone.WaitForPage<SydaRel.Infopoint.Mobile.Views.Customers.SelectCheckoutOptionsPage>();

            // A direct checkout asks whether to bill a vehicle, then goes on to the checkout page.
            phone.Tap(phone.WaitForText("Check Out").Find("Check Out"));
            phone.WaitForDialog();
            phone.Answer("Yes");
            phone.WaitForPage<CheckOutPage>();
            phone.Back();

            // The jobcard goes to the check-in of the customer's only vehicle.
            phone.Tap(phone.WaitForText("Raise Job Card").Find("Raise Job Card"));
            phone.WaitForPage<AutomobileCheckInPage>();
            phone.WaitUntil(s => s.FindField("Vehicle Number", "entry")?.Text == "KA01AB1234");
        }

        [Fact]
        public async Task TheCheckedInCustomersAreListedAndOneIsServed()
        {
            await using var harness = await JobHarness.StartServerAsync();
            harness.Seed(new BusinessEntity
            {
                Id = "biz-bloom",
                BusinessId = "biz-bloom",
                CompanyName = "Bloom Salon",
                Category = BusinessCategories.Salon,
                AuthMode = AuthModes.OTP,
                SubscriptionEndDate = DateTime.UtcNow.Date.AddMonths(6),
                BranchLocations = new List<BranchLocation> { new BranchLocation { BranchId = "br-main", BranchName = "Bloom Main Street", CountryCode = "+1", City = "Springfield" } },
                Tiers = new List<Tier> { new Tier { Name = "Silver", Default = true } }
            });
            harness.Seed(new UserProfile { Id = "user-sam", BusinessId = "biz-bloom", BranchId = "br-main", CountryCode = "+1", MobileNumber = "5550001313", UserName = "Sam Owner", FirstName = "Sam", Active = true, Role = UserRoles.SuperDealer });
            harness.Seed(new CustomerPass { Id = "pass-maya", BusinessId = "biz-bloom", CustomerId = "cus-maya", UserName = "Maya Lee", CountryCode = "+1", MobileNumber = "5550002001", TierName = "Silver", CheckIn = DateTime.UtcNow.AddMinutes(-10), CheckInBranch = "br-main" });
            harness.Seed(new CustomerPass { Id = "pass-tom", BusinessId = "biz-bloom", CustomerId = "cus-tom", UserName = "Tom Hill", CountryCode = "+1", MobileNumber = "5550002002", TierName = "Silver", CheckIn = DateTime.UtcNow.AddHours(-3), CheckOut = DateTime.UtcNow.AddHours(-2), CheckInBranch = "br-main" });

            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+1", "5550001313");

            // Two customers are checked in, but only the one with no check-out is listed.
            phone.Tap(phone.WaitForText("Checked In").Find("Checked In"));
            var screen = phone.WaitForText("Maya Lee");
            Assert.IsType<CheckInsPage>(screen.Page);
            Assert.False(screen.Shows("Tom Hill"));

            phone.Tap("Maya Lee");
            phone.WaitForPage<CheckOutPage>();
        }

        [Fact]
        public async Task OnATabletAJobcardIsOpenedWithTwoItemsOnTheTabletsCheckInPage()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedGarage(harness);
            // In tablet mode the check-in uses the tablet page, AutomobileCheckInPageTab.
            var phone = harness.Launch(tablet: true, fingerprint: true);
            SavedLogin.LogIn(harness, "+91", OwnerMobile);

            phone.Tap(phone.WaitForText("Raise Job Card").Find("Raise Job Card", "button"));
            phone.Type(phone.WaitForText("Vehicle Number or Name or Phone Number").FindField("Vehicle Number or Name or Phone Number", "entry"), "arjun");
            phone.Enter("Vehicle Number or Name or Phone Number");
            phone.Tap(phone.WaitForText("Arjun Rao").Find("Arjun Rao"));
            var screen = phone.WaitUntil(s => s.Page is AutomobileCheckInPageTab && s.FindField("Vehicle Number", "entry")?.Text == "KA01AB1234");

            // Each part is added through its own trip to the product lookup, and the loop waits
            // until the check-in shows it before the next.
            foreach (var product in new[] { "Brake Pads", "Engine Oil" })
            {
                phone.Tap(screen.Find("Products", "button"));
                phone.Type(phone.WaitForText("Search here...").FindField("Search here...", "entry"), "e");
                phone.Enter("Search here...");
                phone.Tap(phone.WaitForText(product).Find(product));
                phone.Tap(phone.ReadScreen().Find("Ok", "button"));
                screen = phone.WaitUntil(s => s.Shows(product) && s.Page is AutomobileCheckInPageTab);
            }
            // No service advisor is picked here, so the request and the two items are all the save
            // needs.
            phone.Type(screen.FindField("Customers Request", "entry", "editor"), "Brakes squeal");
            phone.Tap(phone.ReadScreen().Find("Save", "button"));
            Assert.Contains("saved", phone.WaitForDialog().Text, StringComparison.OrdinalIgnoreCase);
            phone.Answer("Ok");

            var jobcard = harness.Server.Store.Typed<CustomerVisit>(BusinessId).Single();
            Assert.Equal("KA01AB1234", jobcard.VehicleDetails.Number);
            Assert.Equal(new[] { "Brake Pads", "Engine Oil" }, jobcard.ServiceItems.Select(i => i.Description).OrderBy(d => d));
            // 1800 + 324 + 600 + 108 = 2832, the same as on the phone.
            Assert.Equal(1800m + 1800m * 0.18m + 600m + 600m * 0.18m, jobcard.PaymentAmount);
        }

        /// <summary>
        /// An automobile service centre in India with the jobcard module and a paid-up
        /// subscription, its owner, a technician, two parts and a customer with one car.
        /// </summary>
        internal static void SeedGarage(JobHarness harness)
        {
            // The trial ended 30 days ago, but the subscription runs 90 days ahead, so the owner
            // gets the dashboard after login.
            harness.Seed(new BusinessEntity
            {
                Id = BusinessId,
                BusinessId = BusinessId,
                CompanyName = "Rao Motors",
                Category = BusinessCategories.Automobile,
                Currency = "INR",
                AuthMode = AuthModes.OTP,
                TrialEndDate = DateTime.UtcNow.AddDays(-30),
                SubscriptionEndDate = DateTime.UtcNow.Date.AddDays(90),
                EnabledModules = new List<AppModule> { new AppModule { Key = "Jobcard" }, new AppModule { Key = "JobcardStatusIndication" } },
                BranchLocations = new List<BranchLocation> { new BranchLocation { BranchId = "br-main", BranchName = "MG Road", CountryCode = "+91", VehicleType = VehicleTypes.FourWheeler } },
                Tiers = new List<Tier> { new Tier { Name = "Silver", Default = true } }
            });
            harness.Seed(new UserProfile { Id = "user-owner", BusinessId = BusinessId, BranchId = "br-main", CountryCode = "+91", MobileNumber = OwnerMobile, UserName = "Vikram Rao", FirstName = "Vikram", Active = true, Role = UserRoles.BranchAdmin });
            // The technician's id and user name are what a saved jobcard records as its service
            // advisor.
            harness.Seed(new UserProfile { Id = "user-tech", BusinessId = BusinessId, BranchId = "br-main", CountryCode = "+91", MobileNumber = "9876500099", UserName = "Sunil Tech", FirstName = "Sunil", Active = true, Role = UserRoles.Technician });
            harness.Seed(new Product { Id = "prod-pads", BusinessId = BusinessId, ShortDesc = "Brake Pads", Code = "BP100", Price = 1800m, TaxPercent = 18m, Active = true });
            harness.Seed(new Product { Id = "prod-oil", BusinessId = BusinessId, ShortDesc = "Engine Oil", Code = "EO200", Price = 600m, TaxPercent = 18m, Active = true });
            harness.Seed(new Customer { Id = "cus-arjun", BusinessId = BusinessId, FirstName = "Arjun", CountryCode = "+91", MobileNumber = "9000000013", Address = "12 Park Street" });
            // The customer's pass shares the customer id and holds the single vehicle that the
            // check-in page fills in.
            harness.Seed(new CustomerPass
            {
                Id = "pass-arjun",
                BusinessId = BusinessId,
                CustomerId = "cus-arjun",
                UserName = "Arjun Rao",
                CountryCode = "+91",
                MobileNumber = "9000000013",
                TierName = "Silver",
                VehicleDetails = new List<VehicleDetails> { new VehicleDetails { Number = "KA01AB1234", Make = "Maruti", Model = "Swift", FuelType = "Petrol", VehicleType = VehicleTypes.FourWheeler } }
            });
        }
    }
}
