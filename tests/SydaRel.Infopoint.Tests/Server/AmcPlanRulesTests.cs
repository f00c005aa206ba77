using System;
using System.Collections.Generic;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Routes;
using Xunit;

namespace SydaRel.Infopoint.Tests.Server
{
    /// <summary>
    /// The rules of a sold AMC plan: its last day by its duration, its status by today, and what a
    /// plan needs before it is stored.
    /// </summary>
    public class AmcPlanRulesTests
    {
        [Theory]
        [InlineData(AMCDurationType.Years, 1, "2027-03-14")]
        [InlineData(AMCDurationType.Months, 6, "2026-09-14")]
        [InlineData(AMCDurationType.Days, 30, "2026-04-13")]
        public void APlanEndsTheDayBeforeItsDurationHasPassed(AMCDurationType durationType, int duration, string lastDay)
        {
            var end = AmcRoutes.PlanEnd(new DateTime(2026, 3, 15), new AMCPlan { DurationType = durationType, PlanDuration = duration });

            Assert.Equal(DateTime.Parse(lastDay), end);
        }

        [Fact]
        public void APlanIsQueuedBeforeItsStartActiveThroughItsLastDayAndExpiredAfter()
        {
            var plan = new CustomerAMCPlan { StartDT = new DateTime(2026, 3, 15), EndDT = new DateTime(2027, 3, 14) };

            Assert.Equal(CustomerAMCPlanStatus.InQueue, AmcRoutes.WithStatus(plan, new DateTime(2026, 3, 14)).Status);
            Assert.Equal(CustomerAMCPlanStatus.Active, AmcRoutes.WithStatus(plan, new DateTime(2026, 3, 15)).Status);
            Assert.Equal(CustomerAMCPlanStatus.Active, AmcRoutes.WithStatus(plan, new DateTime(2027, 3, 14)).Status);
            Assert.Equal(CustomerAMCPlanStatus.Expired, AmcRoutes.WithStatus(plan, new DateTime(2027, 3, 15)).Status);
        }

        [Fact]
        public void APlanWithoutABenefitOrABranchIsRefused()
        {
            var plan = new AMCPlan
            {
                Name = "Gold Care", Price = 5000, PlanDuration = 1, ApplicableBranches = new List<string> { "br-main" },
                Benefits = new List<AMCPlanBenefit> { new AMCPlanBenefit { Description = "Free car wash" } }
            };
            Assert.Null(AmcRoutes.CheckPlan(plan));

            plan.Benefits.Clear();
            Assert.NotNull(AmcRoutes.CheckPlan(plan));
            plan.Benefits.Add(new AMCPlanBenefit { Description = "Free car wash" });
            plan.ApplicableBranches.Clear();
            Assert.NotNull(AmcRoutes.CheckPlan(plan));
        }
    }
}
