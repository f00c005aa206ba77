using System.Collections.Generic;
using System.Linq;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;

namespace SydaRel.Infopoint.Mobile.Helpers
{
    /// <summary>
    /// AMC plans in a sale.
    /// </summary>
    public static class AMCHelper
    {
        /// <summary>
        /// True when one of the items sells one of the business's AMC plans (its product id is
        /// the plan's id).
        /// </summary>
        public static bool IsAMCPlanPresentInServiceItems(List<ServiceItem> serviceItems)
        {
            return serviceItems != null && serviceItems.Any(item => LocalSettings.AMCPlans.Any(plan => plan.Id == item.ProductId));
        }
    }
}
