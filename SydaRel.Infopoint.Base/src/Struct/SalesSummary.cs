/*
 * Holds one checkout's time and money totals: cost, spend, discount, tax, fees, amount due and
 * paid, the card and cash split, payouts and refunds. Nothing here computes these figures, and all
 * of them default to zero.
 */
using System;

namespace SydaRel.Infopoint.Base.Struct
{
    public class SalesSummary
    {
        public SalesSummary()
        {
        }

        public DateTime CheckOut { get; set; }

        public decimal Cost { get; set; }

        public decimal Spend { get; set; }

        public decimal Discount { get; set; }

        public decimal Tax { get; set; }

        public decimal Fees { get; set; }

        public decimal PaymentAmount { get; set; }

        public decimal PaidAmount { get; set; }

        public decimal CardPayment { get; set; }

        public decimal CashPayment { get; set; }

        public decimal PayoutAmount { get; set; }

        public decimal RefundAmount { get; set; }
    }
}
