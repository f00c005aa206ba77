/*
 * Gathers what an invoice needs (business, the visit's branch, customer and visit) and picks the
 * culture for formatting it from the branch's country.
 */
namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    using System.Globalization;

    using Xamarin.Forms;

    using SydaRel.Infopoint.Base.Core;
    using SydaRel.Infopoint.Base.Struct;
    using SydaRel.Infopoint.Mobile.Resx;

    public class InvoiceViewModel
    {
        public CultureInfo BusinessCulture { get; set; }

        public BusinessEntity Business { get; set; }

        public BranchLocation Branch { get; set; }

        public CustomerPass Customer { get; set; }

        public CustomerVisit Visit { get; set; }

        public InvoiceViewModel(BusinessEntity business,
            CustomerPass customer,
            CustomerVisit visit)
        {
            Business = business;
            // The branch is the one the visit happened at, looked up by the visit's BranchId.
            Branch = business.GetBranch(visit.BranchId);
            Customer = customer;
            Visit = visit;

            // The country code maps to a culture name, which is then resolved as an IETF language
            // tag.
            var cultureName = CountryHelper.GetCulture(Branch.CountryCode);
            BusinessCulture = CultureInfo.GetCultureInfoByIetfLanguageTag(cultureName);
        }
    }
}
