using System.Collections.Generic;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;

namespace SydaRel.Infopoint.Mobile.Helpers
{
    /// <summary>
    /// The invoice of a cart or jobcard before it is paid, as the server renders it.
    /// </summary>
    public static class ProvisionalInvoiceHelper
    {
        /// <summary>
        /// Sends the items as a visit of the customer in the current branch to the server's
        /// invoice preview and gives back its HTML; null when the call fails.
        /// </summary>
        public static async Task<string> GenerateProvisionalInvoice(IServiceClient serviceClient, List<ServiceItem> serviceItems, string customerId, VisitType visitType = VisitType.Checkout, VehicleDetails vehicleDetails = null, VehicleServiceDetails serviceDetails = null)
        {
            var visit = new CustomerVisit
            {
                BusinessId = App.BusinessEntityConfiguration.Id,
                BranchId = App.Branch.BranchId,
                CustomerId = customerId,
                ServiceItems = serviceItems,
                VisitType = visitType,
                VehicleDetails = vehicleDetails,
                VehicleServiceDetails = serviceDetails
            };

            return await serviceClient.PostAsync<InvoiceBeforePaymentRequest, string>(MethodOperations.Post, "Post", "{0}/Payment/InvoiceBeforePayment", new InvoiceBeforePaymentRequest
            {
                Mask = !App.Admin && LocalSettings.User != null && LocalSettings.User.MaskCustomerDetails,
                CountryCode = App.Branch.CountryCode,
                CustomerVisit = visit,
                IsPreview = true
            }, LocalSettings.DeviceInfo.Token);
        }
    }
}
