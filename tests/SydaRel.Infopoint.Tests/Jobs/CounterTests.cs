using System;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Phone;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// The counter: a sale built on the check-out page and paid on the payment page, on the phone
    /// against the server stand-in.
    /// </summary>
    [Collection("Phone")]
    public class CounterTests
    {
        private const string CountryCode = "+1";

        [Fact]
        public async Task TwoProductsAndAServiceAreSoldForCashAndTheReceiptIsMailedAndPrinted()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness, "biz-bloom", "Bloom Salon", "br-main");
            SeedProduct(harness, "biz-bloom", "p-shampoo", "Shampoo", 12.50m, service: false);
            SeedProduct(harness, "biz-bloom", "p-comb", "Comb", 4m, service: false);
            SeedProduct(harness, "biz-bloom", "p-haircut", "Haircut", 30m, service: true);

            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, owner);
            var screen = phone.WaitForText("Bloom Main Street");
            phone.Tap(screen.Find("Check Out", "button"));

            phone.WaitForText("Haircut");
            foreach (var name in new[] { "Shampoo", "Comb", "Haircut" })
            {
                phone.Tap(phone.ReadScreen().Find(name));
                phone.Tap(phone.WaitUntil(s => s.Find("Add", "button")?.IsEnabled == true).Find("Add", "button"));
                phone.WaitUntil(s => s.Find("Add", "button") == null);
            }

            screen = phone.WaitUntil(s => s.Shows("46.50"));
            phone.Tap(screen.Find("Payment", "button"));

            screen = phone.WaitForText("Book");
            phone.Tap(screen.Find("Book", "button"));
            phone.Tap(phone.WaitForText("Cash").Find("Cash", "button"));

            screen = phone.WaitForText("Receipt");
            var visit = harness.Server.Store.All(nameof(CustomerVisit)).Select(v => v.ToObject<CustomerVisit>()).Single();
            Assert.True(visit.Paid);
            Assert.Equal(46.50m, visit.PaymentAmount);
            Assert.Equal(46.50m, visit.CashPayment);
            Assert.Equal(new[] { "Comb", "Haircut", "Shampoo" }, visit.ServiceItems.Select(i => i.Description).OrderBy(d => d));

            phone.Type(screen.FindField("E-mail", "entry"), "ana@example.com");
            phone.Tap(screen.Find("E-mail", "button"));
            phone.WaitForDialog();
            phone.Answer("OK");
            Assert.Contains(harness.Server.Outbox, m => m.Channel == "email" && m.Recipient == "ana@example.com" && m.Text.Contains("46.50"));

            var mark = phone.OutputMark;
            phone.Tap(phone.ReadScreen().Find("Print", "button"));
            phone.WaitUntil(s => phone.ReadOutputSince(mark).Contains("[print]"));

            phone.Tap(phone.ReadScreen().Find("Done", "button"));
            phone.WaitUntil(s => !s.Shows("Receipt") && s.Shows("Bloom Main Street"));
            var customer = harness.Server.Store.All(nameof(CustomerPass)).Select(p => p.ToObject<CustomerPass>()).Single();
            Assert.Equal("ana@example.com", customer.EmailId);
            Assert.Equal(customer.CustomerId, harness.Server.Store.All(nameof(CustomerVisit)).Single().Value<string>("CustomerId"));
        }

        /// <summary>
        /// A US salon with a paid-up subscription, one loyalty tier and one branch, and its owner
        /// (a super dealer) whose mobile number is returned.
        /// </summary>
        private static string SeedBusiness(JobHarness harness, string businessId, string companyName, string branchId)
        {
            harness.Seed(new BusinessEntity
            {
                Id = businessId,
                BusinessId = businessId,
                CompanyName = companyName,
                Category = BusinessCategories.Salon,
                AuthMode = AuthModes.OTP,
                SubscriptionEndDate = DateTime.UtcNow.Date.AddMonths(6),
                Tiers = new System.Collections.Generic.List<Tier> { new Tier { Name = "Member", Level = "1", PointsEarnRatio = 1, Default = true } },
                BranchLocations = new System.Collections.Generic.List<BranchLocation>
                {
                    new BranchLocation { BranchId = branchId, BranchName = "Bloom Main Street", CountryCode = CountryCode, Country = "US", City = "Springfield" }
                }
            });

            var mobileNumber = "5550102030";
            harness.Seed(new UserProfile
            {
                Id = "user-" + businessId,
                BusinessId = businessId,
                BranchId = branchId,
                FirstName = "Sam",
                UserName = "Sam Owner",
                CountryCode = CountryCode,
                MobileNumber = mobileNumber,
                Role = UserRoles.SuperDealer,
                Active = true
            });

            return mobileNumber;
        }

        private static void SeedProduct(JobHarness harness, string businessId, string productId, string name, decimal price, bool service)
        {
            harness.Seed(new Product
            {
                Id = productId,
                BusinessId = businessId,
                Code = productId.ToUpperInvariant(),
                ShortDesc = name,
                Description = name,
                Class = service ? "SERVICES" : "RETAIL",
                ClassDescription = service ? "Services" : "Retail",
                Price = price,
                Service = service,
                Default = true
            });
        }
    }
}
