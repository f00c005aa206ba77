/*
 * Starts or updates a visit. The request carries booking and visit ids, a payment method,
 * comments, service items, extra vehicle and customer data, deleted image names, a status, a type
 * and an UpdateVisit flag. The response returns the business and customer ids with the visit and
 * the pass.
 */
#region "USING DIRECTIVES"

using System.Collections.Generic;
using Newtonsoft.Json;
using SydaRel.Infopoint.Base.Struct;

#endregion "USING DIRECTIVES"

namespace SydaRel.Infopoint.Base.Service
{
    public class InitiateVisitRequest
    {
        public string BookingRef { get; set; }

        public string VisitId { get; set; }

        public PaymentMethodTypes PaymentMethod { get; set; }

        public string Comments { get; set; }

        public string CustomerId { get; set; }

        public string BusinessId { get; set; }

        /// <summary>
        /// VisitIdForJobCard is a separate string from VisitId, and either can be set without the
        /// other.
        /// </summary>
        public string VisitIdForJobCard { get; set; }

        /// <summary>
        /// ServiceItems and AdditionalData start as empty instances, so a new request can be filled
        /// in without null checks. DeletedImages starts null.
        /// </summary>
        public List<ServiceItem> ServiceItems { get; set; } = new List<ServiceItem>();

        public AdditionalVisitData AdditionalData { get; set; } = new AdditionalVisitData();
        
        public List<string> DeletedImages { get; set; }

        public string VisitStatus { get; set; }
        public VisitType VisitType { get; set; }

        /// <summary>
        /// UpdateVisit defaults to false when omitted.
        /// </summary>
        public bool UpdateVisit { get; set; }
    }

    /// <summary>
    /// Groups vehicle, insurance and service details with the customer's email, mobile, tax id and
    /// address, the service start and end locations, and who did the job card. The three detail
    /// objects start as empty instances, while the two location fields start null.
    /// </summary>
    public class AdditionalVisitData
    {
        public VehicleDetails VehicleDetails { get; set; } = new VehicleDetails();

        public VehicleInsuranceDetails InsuranceDetails { get; set; } = new VehicleInsuranceDetails();

        public VehicleServiceDetails ServiceDetails { get; set; } = new VehicleServiceDetails();

        public string CustomerEmailId { get; set; }

        public string CustomerMobileNumber { get; set; }

        public string CustomerTaxId { get; set; }

        public string CustomerAddress { get; set; }

        public JobcardLocationInformation ServiceStartLocation { get; set; }

        public JobcardLocationInformation ServiceEndLocation { get; set; }

        public string JobCardDoneBy { get; set; }
    }

    public class InitiateVisitResponse
    {
        public string BusinessId { get; set; }
        public string CustomerId { get; set; }

        /// <summary>
        /// A new response holds empty visit and pass objects rather than null.
        /// </summary>
        public CustomerVisit CustomerVisit { get; set; } = new CustomerVisit();

        public CustomerPass CustomerPass { get; set; } = new CustomerPass();
    }

}
