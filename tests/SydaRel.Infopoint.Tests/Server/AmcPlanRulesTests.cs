/*
 * Checks the AMC plan helpers on AmcRoutes. PlanEnd, WithStatus and CheckPlan are called directly
 * as plain functions with fixed dates or a plan that is changed between calls. RedeemBenefits runs
 * against a started JobHarness server whose store is seeded, and then reseeded, with the same
 * customer plan. The redemption test sets its dates relative to DateTime.UtcNow, so the plan is
 * active on whatever day the test runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Routes;
using SydaRel.Infopoint.Tests.Jobs;
using Xunit;

namespace SydaRel.Infopoint.Tests.Server
{
    /// <summary>
    /// The rules of a sold AMC plan: its last day by its duration, its status by today, and what a
    /// plan needs before it is stored, and which benefits a paid visit may redeem.
    /// </summary>
    public class AmcPlanRulesTests
    {
        /// <summary>
        /// Every row starts on 15 March 2026, and the end is inclusive. One year gives 14 March
        /// 2027 and six months gives 14 September 2026. Thirty days reach 14 April, less one day
        /// gives 13 April 2026.
        /// </summary>
        [Theory]
        [InlineData(AMCDurationType.Years, 1, "2027-03-14")]
        [InlineData(AMCDurationType.Months, 6, "2026-09-14")]
        [InlineData(AMCDurationType.Days, 30, "2026-04-13")]
        public void APlanEndsTheDayBeforeItsDurationHasPassed(AMCDurationType durationType, int duration, string lastDay)
        {
            var end = AmcRoutes.PlanEnd(new DateTime(2026, 3, 15), new AMCPlan { DurationType = durationType, PlanDuration = duration });

            // DateTime.Parse of the row's text yields midnight, so PlanEnd must return a date with
            // no time part for the equality to hold.
            Assert.Equal(DateTime.Parse(lastDay), end);
        }

        [Fact]
        public void APlanIsQueuedBeforeItsStartActiveThroughItsLastDayAndExpiredAfter()
        {
            var plan = new CustomerAMCPlan { StartDT = new DateTime(2026, 3, 15), EndDT = new DateTime(2027, 3, 14) };

            // The four dates bracket both edges. The day before StartDT is InQueue, StartDT and
            // EndDT are both Active, and the day after EndDT is Expired, so both ends count as
            // inside the plan.
            Assert.Equal(CustomerAMCPlanStatus.InQueue, AmcRoutes.WithStatus(plan, new DateTime(2026, 3, 14)).Status);
            Assert.Equal(CustomerAMCPlanStatus.Active, AmcRoutes.WithStatus(plan, new DateTime(2026, 3, 15)).Status);
            Assert.Equal(CustomerAMCPlanStatus.Active, AmcRoutes.WithStatus(plan, new DateTime(2027, 3, 14)).Status);
            Assert.Equal(CustomerAMCPlanStatus.Expired, AmcRoutes.WithStatus(plan, new DateTime(2027, 3, 15)).Status);
        }

        [Fact]
        public void APlanWithoutABenefitOrABranchIsRefused()
        {
            // Name, price, duration, one branch and one benefit make a plan that CheckPlan accepts
            // by returning null; any non-null result is a refusal.
            var plan = new AMCPlan
            {
                Name = "Gold Care", Price = 5000, PlanDuration = 1, ApplicableBranches = new List<string> { "br-main" },
                Benefits = new List<AMCPlanBenefit> { new AMCPlanBenefit { Description = "Free car wash" } }
            };
            Assert.Null(AmcRoutes.CheckPlan(plan));

            // Only the benefit list is emptied, so this refusal comes from the missing benefit
            // alone.
            plan.Benefits.Clear();
            Assert.NotNull(AmcRoutes.CheckPlan(plan));
            // The benefit is put back before the branches are cleared, so the second refusal is
            // due only to the missing branch.
            plan.Benefits.Add(new AMCPlanBenefit { Description = "Free car wash" });
            plan.ApplicableBranches.Clear();
            Assert.NotNull(AmcRoutes.CheckPlan(plan));
        }

        [Fact]
        public async Task ABenefitWithNoRedemptionsLeftOrOfAnExpiredPlanIsNotRedeemed()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var pass = new CustomerPass { Id = "pass-kavya" };
            // The plan runs from ten days ago to 355 days ahead, so it is active today, and only
            // the zero RemainingRedemptions can cause the first refusal.
            var plan = new CustomerAMCPlan
            {
                Id = "cap-kavya", BusinessId = "biz-garage", CustomerPassId = pass.Id, StartDT = DateTime.UtcNow.Date.AddDays(-10), EndDT = DateTime.UtcNow.Date.AddDays(355),
                Benefits = new List<CustomerBenefit> { new CustomerBenefit { BenefitId = "ben-oil", RemainingRedemptions = 0 } }
            };
            harness.Seed(plan);
            var request = new BookPaymentRequest
            {
                SelectedPlanId = plan.Id,
                Redemptions = new List<RedemptionDictionary> { new RedemptionDictionary { BenefitId = "ben-oil", Redemption = new Redemption { TotalPrice = 450, DiscountPrice = 45 } } }
            };
            var visit = new CustomerVisit { Id = "visit-oil", BusinessId = "biz-garage" };

            Assert.Equal("The plan's benefit has no redemptions left.", AmcRoutes.RedeemBenefits(harness.Server.Context, visit, request, pass));
            // Now a redemption is left but EndDT is yesterday, and the reseed writes the changed
            // plan back to the store, so the refusal must be for the lapsed plan.
            plan.Benefits[0].RemainingRedemptions = 1;
            plan.EndDT = DateTime.UtcNow.Date.AddDays(-1);
            harness.Seed(plan);
            Assert.Equal("The customer has no active plan with these benefits.", AmcRoutes.RedeemBenefits(harness.Server.Context, visit, request, pass));
            // Neither refused call may record a redemption on the stored plan's benefit.
            Assert.Empty(harness.Server.Store.Typed<CustomerAMCPlan>("biz-garage").Single().Benefits[0].Redemptions);
        }
    }
}
