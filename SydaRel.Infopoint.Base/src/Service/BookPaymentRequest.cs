/*
 * Payment booking payload that gathers payment-mode flags, the business, customer, pass, visit and
 * booking identifiers, tip, points redemption, comps, offers, service items, shipping addresses
 * and plan activation settings into one object. RedemptionDictionary pairs a benefit id with a
 * redemption so a list of such pairs can travel with the booking. Apart from Redemptions, every
 * reference member starts null and every flag starts false.
 */
#region"USING DIRECTIVES".

using System;
using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;
using Newtonsoft.Json;
#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class BookPaymentRequest
    {
        /// <summary>
        /// The payment-mode flags (AutoPay through TerminalPay) are independent bools that all
        /// default to false. The type does not tie them together, so more than one can arrive true
        /// at once.
        /// </summary>
        public bool AutoPay { get; set; }

        public bool CardPay { get; set; }

        public bool PayNow { get; set; }

        public bool Paid { get; set; }

        public bool Upi { get; set; }

        public bool NetBanking { get; set; }

        public bool IndianCard { get; set; }

        public string CardLast4 { get; set; }

        public string NameOnCard { get; set; }

        public bool TaxFree { get; set; }
        
        public bool IncludeFees { get; set; }

        public bool TerminalPay { get; set; }

        public bool CreateVisit { get; set; }

        public bool UpdateVisit { get; set; }

        /// <summary>
        /// Tip is a decimal and reads 0 when the sender omits it.
        /// </summary>
        public decimal Tip { get; set; }

        public string BusinessId { get; set; }

        public string CustomerId { get; set; }

        public string Comments { get; set; }

        public string PassId { get; set; }

        public string BookingRef { get; set; }

        public string VisitId { get; set; }

        public string PaymentIntentId { get; set; }

        public string ConfirmationMessageId { get; set; }

        public PaymentMethodTypes PaymentMethod { get; set; }

        public Discount PointsRedemption { get; set; }

        /// <summary>
        /// Redemptions starts as an empty list, so a new request can take entries without a null
        /// check. Comps, Offers and ServiceItems start null.
        /// </summary>
        public List<RedemptionDictionary> Redemptions { get; set; } = new List<RedemptionDictionary>();

        public List<Discount> Comps { get; set; }

        public List<Discount> Offers { get; set; }

        public List<ServiceItem> ServiceItems { get; set; }

        public ShippingAddress ShippingFromAddress { get; set; }

        public ShippingAddress ShippingToAddress { get; set; }

        public bool ReverseChargeAppilicable { get; set; }

        public string VisitStatus { get; set; }

        public string PaymentReceivedBy { get; set; }

        public string InvoiceLabelDescription { get; set; }

        public string BranchId { get; set; }

        public bool IsTaxIncluded { get; set; }
        
        /// <summary>
        /// Left unset, PlanStartDT is DateTime.MinValue. ActivatePlanNow and ConflictingPlansFound
        /// default to false.
        /// </summary>
        public DateTime PlanStartDT { get; set; }

        public bool ActivatePlanNow { get; set; }

        public bool ConflictingPlansFound { get; set; }

        public VehicleDetails VehicleDetails { get; set; }

        public string SelectedPlanId { get; set; }
    }

    /// <summary>
    /// Kept as a list of pairs rather than a keyed map, so the same BenefitId can appear more than
    /// once.
    /// </summary>
    public class RedemptionDictionary {
        public string BenefitId { get; set; }
        public Redemption Redemption { get; set; }
    }
}
