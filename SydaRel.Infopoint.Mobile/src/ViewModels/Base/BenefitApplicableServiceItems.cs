using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    /// <summary>
    /// The items of the checkout that one benefit of the customer's ongoing AMC plan applies to.
    /// </summary>
    public class BenefitApplicableServiceItems
    {
        public string BenefitId { get; set; }

        public List<ServiceItem> ApplicableItems { get; set; }
    }
}
