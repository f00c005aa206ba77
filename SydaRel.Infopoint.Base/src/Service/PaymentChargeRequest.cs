/*
 * Charge request carrying the amount, tip, points, business, customer, currency and payment method
 * data, the ids of the visits being paid, and a reservation visit that starts null.
 */
#region "USING DIRECTIVES"

using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;
using Newtonsoft.Json;

#endregion "USING DIRECTIVES"

namespace SydaRel.Infopoint.Base.Service
{
    public class PaymentChargeRequest
    {
        /// <summary>
        /// Amount is a long, while Tip and Points are decimals.
        /// </summary>
        public long Amount { get; set; }

        public bool CardPay { get; set; }

        public bool PaidWithPoints { get; set; }

        public decimal Tip { get; set; }

        public decimal Points { get; set; }

        public string BusinessId { get; set; }

        public string BranchId { get; set; }

        public string CompanyName { get; set; }

        public string Currency { get; set; }

        public string CustomerId { get; set; }

        public string EmailId { get; set; }

        public string PaymentAccountId { get; set; }

        public PaymentMethod PaymentMethod { get; set; }

        public PaymentMethodTypes PaymentMethodType { get; set; }

        public string Token { get; set; }

        /// <summary>
        /// VisitIds starts empty, so ids can be added without a null check.
        /// </summary>
        public List<string> VisitIds { get; set; } = new List<string>();

        /// <summary>
        /// ReservationVisit is a public field, not a property; Newtonsoft.Json still serializes it
        /// by default.
        /// </summary>
        public CustomerVisit ReservationVisit;
    }
}
