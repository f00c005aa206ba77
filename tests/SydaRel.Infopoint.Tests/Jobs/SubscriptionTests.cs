/*
 * Checks what an owner sees once the business's subscription has ended, from the screen shown at
 * login through the payment history and the plan list to a checkout that is not paid. It seeds
 * three plans, the business, its owner and two past payments into the harness's server, then logs
 * in on the phone. It reads the stored orders and the business back from the server's store to
 * confirm that the pending order holds the taxed price and that the end date has not moved. The
 * business's subscription therefore stays invalid.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Views.Subscription;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// The business's subscription: its status and payment history, and buying a plan, which the
    /// checkout leaves unpaid, so the business stays held.
    /// </summary>
    [Collection("Phone")]
    public class SubscriptionTests
    {
        private const string BusinessId = "biz-kiran";
        private const string Mobile = "9845012345";

        [Fact]
        public async Task AnEndedSubscriptionShowsItsPaymentsAndPlansAndAnUnpaidPlanLeavesTheBusinessHeld()
        {
            await using var harness = await JobHarness.StartServerAsync();
            // The subscription ended three days before today's UTC date, and the trial and the
            // paid year both began a year before that, so the business is past both.
            var ended = DateTime.UtcNow.Date.AddDays(-3);
            var annual = new SubscriptionPlan { Id = "plan-annual", Name = "Annual", Description = "Every module for a year", PriceDescription = "Rs 4,999 a year", Validity = 1, ValidityUnit = SubcriptionValidityUnit.Years, Price = 4999, TaxPercentage = 18, Country = "+91", Active = true };
            harness.Seed(annual);
            harness.Seed(new SubscriptionPlan { Id = "plan-us", Name = "US Monthly", Validity = 1, ValidityUnit = SubcriptionValidityUnit.Months, Price = 30, Country = "+1", Active = true });
            harness.Seed(new SubscriptionPlan { Id = "plan-old", Name = "Launch Offer", Validity = 6, ValidityUnit = SubcriptionValidityUnit.Months, Price = 999, Country = "+91", Active = false });
            harness.Seed(new BusinessEntity
            {
                Id = BusinessId,
                BusinessId = BusinessId,
                CompanyName = "Kiran Cycles",
                AuthMode = AuthModes.OTP,
                TrialEndDate = ended.AddYears(-1),
                SubscriptionDate = ended.AddYears(-1),
                SubscriptionEndDate = ended,
                BranchLocations = { new BranchLocation { BranchId = "br-kiran", BranchName = "Jayanagar", CountryCode = "+91" } }
            });
            harness.Seed(new UserProfile { Id = "u-kiran", BusinessId = BusinessId, BranchId = "br-kiran", FirstName = "Kiran", MobileNumber = Mobile, CountryCode = "+91", Active = true, Role = UserRoles.Owner });
            // Each seeded payment is 4999 plus 18% tax (899.82), which is 5898.82.
            harness.Seed(new CustomerSubscription { Id = "sub-paid", BusinessId = BusinessId, Plan = annual, PaymentDT = ended.AddYears(-1), PaymentAmount = 5898.82m, PaymentStatus = PaymentStatuses.Captured });
            harness.Seed(new CustomerSubscription { Id = "sub-declined", BusinessId = BusinessId, Plan = annual, PaymentDT = ended.AddYears(-1).AddDays(-1), PaymentAmount = 5898.82m, PaymentStatus = PaymentStatuses.Failed });

            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", Mobile);
            // The end date is in the past, so after login the phone shows the ended page rather
            // than the dashboard.
            phone.WaitForPage<SubscriptionEndedPage>();
            phone.Tap("Renew Now");

            var screen = phone.WaitForPage<SubscriptionsPage>();
            // The expected date is built through phone.Run from the local form of the UTC end
            // date, so it is formatted the same way the page formats it.
            Assert.True(screen.Shows($"Your subscription ended on {phone.Run(() => ended.ToLocalTime().ToShortDateString())}."), screen.Text);

            // The history: the paid year, and the declined payment at nothing.
            phone.Tap(screen.Find("Payment History", "button"));
            // Each of the two seeded payments lists its plan's name, so two "Annual" labels mean
            // both rows have arrived.
            screen = phone.WaitUntil(now => now.Elements.Count(element => element.Kind == "label" && element.Text == "Annual") == 2);
            // The captured payment shows 5,898.82 and the failed one shows 0.00.
            Assert.True(screen.Shows("5,898.82") && screen.Shows("0.00"), screen.Text);
            phone.Tap(screen.Elements.First(element => element.Kind == "button" && element.Text == "Close"));

            // The plans on offer in India today; the checkout of the annual plan is not paid.
            phone.Tap(phone.WaitForText("Show Plans").Find("Show Plans", "button"));
            screen = phone.WaitForText("Rs 4,999 a year");
            // Only active plans for the owner's country code +91 are listed, so the +1 plan and
            // the inactive plan must both be absent.
            Assert.False(screen.Shows("US Monthly") || screen.Shows("Launch Offer"), screen.Text);
            // The output mark is taken before the tap, so ReadOutputSince sees only what the
            // checkout writes.
            var beforeCheckout = phone.OutputMark;
            phone.Tap(screen.Find("Annual", "tap"));
            Assert.Equal("Payment failed!", phone.WaitForDialog().Message);
            phone.Answer("OK");
            Assert.Contains("[payment] checkout of order order_", phone.ReadOutputSince(beforeCheckout));

            // The seeded payments are Captured and Failed, so Single finds exactly the one order
            // the checkout left pending.
            var order = harness.Server.Store.InBusiness(nameof(CustomerSubscription), BusinessId).Select(document => document.ToObject<CustomerSubscription>()).Single(stored => stored.PaymentStatus == PaymentStatuses.Pending);
            // 4999 plus 18% is 4999 + 899.82 = 5898.82.
            Assert.Equal(4999m + 899.82m, order.PaymentAmount);
            var business = harness.Server.Store.Find(nameof(BusinessEntity), BusinessId, BusinessId).ToObject<BusinessEntity>();
            // The stored end date is compared in UTC against the seeded UTC date, which shows that
            // the unpaid order did not extend it.
            Assert.Equal(ended, business.SubscriptionEndDate.ToUniversalTime());
            Assert.False(SubscriptionHelper.IsSubscriptionValid(business));
        }
    }
}
