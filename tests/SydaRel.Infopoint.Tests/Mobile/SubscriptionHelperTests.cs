/*
 * Builds businesses through the Business and Module helpers, where a default DateTime means no
 * trial or subscription end is set. It then checks SubscriptionHelper's validity, reminder and
 * module answers against dates offset from Today. Today is the UTC date at midnight, so adding or
 * subtracting minutes lands just inside today or just inside yesterday.
 */
using System;
using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Helpers;
using Xunit;

namespace SydaRel.Infopoint.Tests.Mobile
{
    /// <summary>
    /// The licence rules of <see cref="SubscriptionHelper"/>: a business is on its trial until a
    /// subscription end date is set, and from then on only the subscription counts; during the
    /// trial only modules available on trial may be used.
    /// </summary>
    public class SubscriptionHelperTests
    {
        private static DateTime Today => DateTime.UtcNow.Date;

        [Fact]
        public void ABusinessWithNeitherTrialNorSubscriptionIsBlockedAndNeedsNoReminder()
        {
            // Even a module available on trial is refused when neither date is set. A null
            // business is answered as invalid rather than throwing.
            var business = Business(trialEnd: default, subscriptionEnd: default, Module("Jobcard", onTrial: true));

            Assert.False(SubscriptionHelper.IsSubscriptionValid(business));
            Assert.False(SubscriptionHelper.IsSubscriptionCheckNeeded(business));
            Assert.False(SubscriptionHelper.IsModuleAvailable(business, "Jobcard"));
            Assert.False(SubscriptionHelper.IsSubscriptionValid(null));
        }

        [Fact]
        public void ATrialLastsToTheEndOfItsLastDay()
        {
            // Today plus one minute is still today and counts. Minus one minute is the last minute
            // of yesterday and does not, so the trial runs to the end of its final day.
            Assert.True(SubscriptionHelper.IsSubscriptionValid(Business(trialEnd: Today.AddMinutes(1), subscriptionEnd: default)));
            Assert.False(SubscriptionHelper.IsSubscriptionValid(Business(trialEnd: Today.AddMinutes(-1), subscriptionEnd: default)));
            // A trial ending in three days is expected to need the reminder check.
            Assert.True(SubscriptionHelper.IsSubscriptionCheckNeeded(Business(trialEnd: Today.AddDays(3), subscriptionEnd: default)));
        }

        [Fact]
        public void OnceASubscriptionIsSetItsEndDecidesWhateverTheTrialSays()
        {
            // A trial with ten days left does not rescue a subscription that ended yesterday, and
            // a trial that expired long ago does not block a running subscription.
            Assert.False(SubscriptionHelper.IsSubscriptionValid(Business(trialEnd: Today.AddDays(10), subscriptionEnd: Today.AddDays(-1))));
            Assert.True(SubscriptionHelper.IsSubscriptionValid(Business(trialEnd: Today.AddDays(-30), subscriptionEnd: Today.AddDays(30))));
        }

        [Fact]
        public void DuringTheTrialOnlyModulesAvailableOnTrialCount()
        {
            var business = Business(Today.AddDays(5), default, Module("Jobcard", onTrial: true), Module("JobcardReport", onTrial: false));

            Assert.True(SubscriptionHelper.IsModuleAvailable(business, "Jobcard"));
            Assert.False(SubscriptionHelper.IsModuleAvailable(business, "JobcardReport"));
            // A key that is not in EnabledModules is refused whatever the licence state.
            Assert.False(SubscriptionHelper.IsModuleAvailable(business, "Desktop"));
        }

        [Fact]
        public void ASubscriptionOpensEveryEnabledModuleUntilItEnds()
        {
            var running = Business(default, Today.AddDays(5), Module("JobcardReport", onTrial: false));
            // ended has an unexpired trial but a past subscription, so even its trial module is
            // refused.
            var ended = Business(Today.AddDays(5), Today.AddDays(-1), Module("Jobcard", onTrial: true));

            Assert.True(SubscriptionHelper.IsModuleAvailable(running, "JobcardReport"));
            Assert.False(SubscriptionHelper.IsModuleAvailable(running, "Desktop"));
            Assert.False(SubscriptionHelper.IsModuleAvailable(ended, "Jobcard"));
        }

        private static BusinessEntity Business(DateTime trialEnd, DateTime subscriptionEnd, params AppModule[] modules)
        {
            return new BusinessEntity
            {
                TrialEndDate = trialEnd,
                SubscriptionEndDate = subscriptionEnd,
                EnabledModules = new List<AppModule>(modules)
            };
        }

        private static AppModule Module(string key, bool onTrial)
        {
            return new AppModule { Key = key, DisplayName = key, IsAvailableOnTrial = onTrial };
        }
    }
}
