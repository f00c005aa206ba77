/*
 * Builds a visit from the items being sold and renders it to an HTML string through a country
 * invoice template. GenerateProvisionalInvoice assembles the model, and InvoiceHtml picks the
 * template; both read the current business and branch from App.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Interfaces;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views.Base;

namespace SydaRel.Infopoint.Mobile.Helpers
{
    /// <summary>
    /// A sale's invoice as HTML from the country's invoice template, before it is paid and after.
    /// </summary>
    public static class ProvisionalInvoiceHelper
    {
        public static async Task<string> GenerateProvisionalInvoice(IServiceClient serviceClient, List<ServiceItem> serviceItems, string customerId,
            VisitType visitType = VisitType.Checkout, VehicleDetails vehicleDetails = null, VehicleServiceDetails serviceDetails = null)
        {
            var business = App.BusinessEntityConfiguration;
            // An empty customer id skips the lookup. Otherwise the key joins the two ids, so
            // business "B1" and customer "C9" give "B1C9", with the business id also passed as the
            // second argument.
            var customer = string.IsNullOrEmpty(customerId) ? null
                : await new StorageClient(serviceClient).GetAsync<CustomerPass>(business.Id + customerId, business.Id);
            // Null lists and details are replaced by empty objects so the template always gets
            // non-null parts; CheckOut is the current UTC time.
            var visit = new CustomerVisit
            {
                BusinessId = business.Id,
                BranchId = App.Branch.BranchId,
                CustomerId = customerId,
                VisitType = visitType,
                CheckOut = DateTime.UtcNow,
                ServiceItems = serviceItems ?? new List<ServiceItem>(),
                VehicleDetails = vehicleDetails ?? new VehicleDetails(),
                VehicleServiceDetails = serviceDetails ?? new VehicleServiceDetails()
            };
            // With no stored customer, a bare pass carrying only the id stands in, so the invoice
            // still renders.
            return InvoiceHtml(new InvoiceViewModel(business, customer ?? new CustomerPass { CustomerId = customerId }, visit));
        }

        /// <summary>
        /// The invoice of the model's visit from the template of the branch's country (India, UAE,
        /// else USA).
        /// </summary>
        public static string InvoiceHtml(InvoiceViewModel model)
        {
            // India is tested first, then UAE; any other country falls through to the USA
            // template.
            if (App.Branch.IsBusinessCountryIndia())
            {
                return new InvoiceTemplateIN { Model = model }.GenerateString();
            }

            if (App.Branch.IsBusinessCountryUAE())
            {
                return new InvoiceTemplateAE { Model = model }.GenerateString();
            }

            return new InvoiceTemplateUS { Model = model }.GenerateString();
        }
    }
}
