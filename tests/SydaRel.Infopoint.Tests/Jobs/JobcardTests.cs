using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Views;
using SydaRel.Infopoint.Mobile.Views.Customers;
using SydaRel.Infopoint.Phone;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// A jobcard's details, its move to another customer, and the changes another device makes,
    /// on the phone against the server stand-in.
    /// </summary>
    [Collection("Phone")]
    public class JobcardTests
    {
        /// <summary>
        /// The key for all seeded garage records and for the store queries in these tests.
        /// </summary>
        private const string BusinessId = "biz-garage";
        private const string OwnerMobile = "9876500013";

        [Fact]
        public async Task AClosedJobcardsDetailsShowItsItemsAndTotalsAndItsEditOpensTheCheckIn()
        {
            await using var harness = await StartGarageAsync();
            // Unlike the garage setup, launching and logging in are done here in each test after
            // seeding.
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", OwnerMobile);

            var screen = OpenDetails(phone);
            Assert.True(screen.Shows("JC00001") && screen.Shows("Maruti Swift") && screen.Shows("Sunil Tech"));
            Assert.True(screen.Shows("Brake Pads") && screen.Shows("Wheel Alignment") && screen.Shows("Loyalty"));
            // Brake pads are 2 × 1800 = 3600 and the alignment is 500, so spend is 4100. Taking
            // off the 50 loyalty discount gives a subtotal of 4050. Tax is 648 + 81 = 729, with 81
            // being 18% of 500 − 50, and the total is 4050 + 729 = 4779.
            Assert.True(screen.Shows("3,600.00") && screen.Shows("Subtotal ₹4,050.00") && screen.Shows("Tax ₹729.00") && screen.Shows("Total ₹4,779.00"));

            phone.Tap(screen.Find("Edit", "button"));
            phone.WaitForPage<AutomobileCheckInPage>();
            // The check-in page fills its fields after it opens, so this waits for the vehicle
            // number to appear in them.
            phone.WaitUntil(s => s.FindField("Vehicle Number", "entry")?.Text == "KA01AB1234");
        }

        [Fact]
        public async Task AJobcardIsMovedToAnotherCustomer()
        {
            await using var harness = await StartGarageAsync();
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", OwnerMobile);

            var screen = OpenDetails(phone);
            phone.Tap(screen.Find("Change customer", "button"));
            phone.Type(phone.WaitForText("Search here...").FindField("Search here...", "entry"), "Meera");
            // The search runs when Enter is pressed on the search entry, not while typing.
            phone.Enter("Search here...");
            phone.Tap(phone.WaitForText("Meera Nair").Find("Meera Nair"));
            // A confirmation dialog names the new customer, and answering it returns to the
            // reminder page.
            Assert.Contains("Meera Nair", phone.WaitForDialog().Text);
            phone.Answer("Ok");
            phone.WaitForPage<ServiceReminderPage>();

            // Single also proves the move updated the one seeded visit and did not add another.
            var jobcard = harness.Server.Store.Typed<CustomerVisit>(BusinessId).Single();
            Assert.Equal("cus-meera", jobcard.CustomerId);
            Assert.Equal("Meera Nair", jobcard.CustomerName);
            // The vehicle travels with the jobcard and is added to Meera's pass.
            Assert.Contains(harness.Server.Store.Typed<CustomerPass>(BusinessId).Single(p => p.CustomerId == "cus-meera").VehicleDetails, v => v.Number == "KA01AB1234");
        }

        [Fact]
        public async Task ACustomerCheckedInOnAnotherDeviceIsCountedOnTheDashboard()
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
                BranchLocations = new List<BranchLocation> { new BranchLocation { BranchId = "br-main", BranchName = "Bloom Main Street", CountryCode = "+1" } }
            });
            harness.Seed(new UserProfile { Id = "user-sam", BusinessId = "biz-bloom", BranchId = "br-main", CountryCode = "+1", MobileNumber = "5550001313", FirstName = "Sam", Active = true, Role = UserRoles.SuperDealer });
            harness.Seed(new CustomerPass { Id = "pass-maya", BusinessId = "biz-bloom", CustomerId = "cus-maya", UserName = "Maya Lee", CountryCode = "+1", MobileNumber = "5550002001" });
            // A reservation thirty minutes ahead but no check-in yet, so the dashboard starts at
            // "Checked In · 0".
            harness.Seed(new CustomerVisit { Id = "visit-maya", BusinessId = "biz-bloom", BranchId = "br-main", CustomerId = "cus-maya", CustomerName = "Maya Lee", ReservationDT = DateTime.UtcNow.AddMinutes(30) });
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+1", "5550001313");
            Assert.True(phone.WaitForText("Checked In").Shows("Checked In · 0"));

            // Sam checks Maya in on his other device, the front desk's tablet.
            var reply = await CallAsync(harness, "user-sam", "biz-bloom", "/Customer/CheckIn", new CustomerCheckInRequest { BusinessId = "biz-bloom", BranchId = "br-main", CustomerId = "cus-maya", VisitId = "visit-maya", PassId = "pass-maya" });
            // The reply envelope reports failure through its Error flag.
            Assert.False(reply.Value<bool>("Error"));

            // The phone must pick up the other device's check-in by itself, with no tap in
            // between.
            phone.WaitUntil(s => s.Shows("Checked In · 1"));
        }

        /// <summary>
        /// Dashboard, Servicing Reminder for the coming days (a week unless told), then the jobcard's row.
        /// </summary>
        internal static Screen OpenDetails(StandInPhone phone, int days = 7)
        {
            phone.Tap(phone.WaitForText("Servicing Reminder").Find("Servicing Reminder", "button"));
            // The reminder filter page is ready once its Submit button shows.
            var screen = phone.WaitForText("Submit");
            // Sets the last date field to the end of the window. The default of 7 days covers the
            // seeded next service, which is due in 5 days.
            phone.SetDate(screen.Elements.Last(e => e.Kind == "date"), DateTime.Today.AddDays(days));
            phone.Tap("Submit");
            screen = phone.WaitForText("KA01AB1234");
            // The row's tap element is the last one numbered before the vehicle number text, so
            // the row must lay out its tap area before that text.
            phone.Tap(screen.Elements.Last(e => e.Kind == "tap" && e.Number < screen.Find("KA01AB1234").Number));
            phone.WaitForPage<JobcardDetailsPage>();
            // Returns the details screen once the jobcard number is shown.
            return phone.WaitForText("JC00001");
        }

        /// <summary>
        /// The garage of the visit tests with a second customer and a closed jobcard of Arjun's
        /// car: two brake pads (a spare) and a wheel alignment (a service with a loyalty discount),
        /// its next service in five days.
        /// </summary>
        private static async Task<JobHarness> StartGarageAsync()
        {
            var harness = await JobHarness.StartServerAsync();
            // The business enables the Jobcard module and has a default "Silver" tier, which both
            // customers' passes use.
            harness.Seed(new BusinessEntity
            {
                Id = BusinessId,
                BusinessId = BusinessId,
                CompanyName = "Rao Motors",
                Category = BusinessCategories.Automobile,
                Currency = "INR",
                AuthMode = AuthModes.OTP,
                SubscriptionEndDate = DateTime.UtcNow.Date.AddDays(90),
                EnabledModules = new List<AppModule> { new AppModule { Key = "Jobcard" } },
                BranchLocations = new List<BranchLocation> { new BranchLocation { BranchId = "br-main", BranchName = "MG Road", CountryCode = "+91", VehicleType = VehicleTypes.FourWheeler } },
                Tiers = new List<Tier> { new Tier { Name = "Silver", Default = true } }
            });
            harness.Seed(new UserProfile { Id = "user-owner", BusinessId = BusinessId, BranchId = "br-main", CountryCode = "+91", MobileNumber = OwnerMobile, FirstName = "Vikram", Active = true, Role = UserRoles.BranchAdmin });
            harness.Seed(new Customer { Id = "cus-arjun", BusinessId = BusinessId, FirstName = "Arjun", CountryCode = "+91", MobileNumber = "9000000013", Address = "12 Park Street" });
            harness.Seed(new CustomerPass { Id = "pass-arjun", BusinessId = BusinessId, CustomerId = "cus-arjun", UserName = "Arjun Rao", CountryCode = "+91", MobileNumber = "9000000013", TierName = "Silver" });
            harness.Seed(new Customer { Id = "cus-meera", BusinessId = BusinessId, FirstName = "Meera", CountryCode = "+91", MobileNumber = "9000000014", Address = "4 Lake Road" });
            harness.Seed(new CustomerPass { Id = "pass-meera", BusinessId = BusinessId, CustomerId = "cus-meera", UserName = "Meera Nair", CountryCode = "+91", MobileNumber = "9000000014", TierName = "Silver" });
            // Closed, checked in two days ago and out yesterday, its stored totals match the item
            // lines below, which the details test reads back.
            harness.Seed(new CustomerVisit
            {
                Id = "visit-jc1",
                BusinessId = BusinessId,
                BranchId = "br-main",
                CustomerId = "cus-arjun",
                CustomerName = "Arjun Rao",
                CustomerMobileNumber = "9000000013",
                VisitType = VisitType.Jobcard,
                Status = VisitStatuses.Closed.ToString(),
                JobcardNumber = "JC00001",
                CheckIn = DateTime.UtcNow.AddDays(-2),
                CheckOut = DateTime.UtcNow.AddDays(-1),
                VehicleDetails = new VehicleDetails { Number = "KA01AB1234", Make = "Maruti", Model = "Swift", KmDriven = 15000, VehicleType = VehicleTypes.FourWheeler },
                VehicleServiceDetails = new VehicleServiceDetails
                {
                    TechnicianName = "Sunil Tech",
                    Technicians = new List<Technicians> { new Technicians { Id = "user-tech", Name = "Sunil Tech" } },
                    NextServiceOn = DateTime.UtcNow.Date.AddDays(5)
                },
                ServiceItems = new List<ServiceItem>
                {
                    new ServiceItem { Sequence = 1, Description = "Brake Pads", Quantity = 2, Price = 1800m, TotalPrice = 3600m, TaxPercent = 18m, TaxAmount = 648m },
                    new ServiceItem
                    {
                        Sequence = 2, Description = "Wheel Alignment", Service = true, Quantity = 1, Price = 500m, TotalPrice = 500m, TaxPercent = 18m, TaxAmount = 81m,
                        Discounts = new List<Discount> { new Discount { Description = "Loyalty", DescriptionDetail = "10% off", Quantity = 1, DiscountValue = 50m, DiscountTotal = 50m } }
                    }
                },
                Spend = 4100m,
                Discount = 50m,
                Tax = 729m,
                PaymentAmount = 4779m
            });
            return harness;
        }

        /// <summary>
        /// Posts the data in the app's envelope with a new session token of the user, as another
        /// device of the business would, and answers the reply.
        /// </summary>
        private static async Task<JObject> CallAsync(JobHarness harness, string userId, string businessId, string path, object data)
        {
            using var client = new HttpClient();
            // A new session token is issued on every call, so calls share no session state.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", harness.Server.Context.Tokens.IssueSessionToken(userId));
            // The request body wraps the data as Data beside the business id.
            var envelope = new JObject { ["BusinessId"] = businessId, ["Data"] = JToken.FromObject(data) };
            var response = await client.PostAsync(harness.Server.Url + path, new StringContent(envelope.ToString(), Encoding.UTF8, "application/json"));

            // The reply body is parsed as a JSON object, and callers read its Error flag.
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }
    }
}
