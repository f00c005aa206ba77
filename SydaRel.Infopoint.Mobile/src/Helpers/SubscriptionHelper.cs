using System;
using System.Linq;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Mobile.Helpers
{
    /// <summary>
    /// The business's licence: its trial and subscription dates and the modules it may use. A
    /// subscription end date that was never set (year 1) means the business is on its trial.
    /// </summary>
    public static class SubscriptionHelper
    {
        /// <summary>
        /// True while the subscription, or without one the trial, has not ended (whole UTC days).
        /// </summary>
        public static bool IsSubscriptionValid(BusinessEntity business)
        {
            if (business == null)
            {
                return false;
            }

            return LicenceEndDate(business).Date >= DateTime.UtcNow.Date;
        }

        /// <summary>
        /// True when the business has a trial or a subscription whose end the user must be warned of.
        /// </summary>
        public static bool IsSubscriptionCheckNeeded(BusinessEntity business)
        {
            return business != null && LicenceEndDate(business) != default(DateTime);
        }

        /// <summary>
        /// True when the business has the module enabled; during the trial only modules that are
        /// available on trial count.
        /// </summary>
        public static bool IsModuleAvailable(BusinessEntity business, string moduleKey)
        {
            var module = business?.EnabledModules?.FirstOrDefault(m => m.Key == moduleKey);
            if (module == null || !IsSubscriptionValid(business))
            {
                return false;
            }

            return IsOnTrial(business) ? module.IsAvailableOnTrial : true;
        }

        private static bool IsOnTrial(BusinessEntity business) => business.SubscriptionEndDate == default(DateTime);

        private static DateTime LicenceEndDate(BusinessEntity business) => IsOnTrial(business) ? business.TrialEndDate : business.SubscriptionEndDate;
    }
}
