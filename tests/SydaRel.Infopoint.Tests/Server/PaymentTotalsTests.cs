/*
 * Calls the static PaymentRoutes helpers directly on fresh CustomerVisit objects, with no server.
 * Request builds the one fixed basket that the totals and fee tests share. SetTotals fills a visit
 * from it and runs before SetFees, which works on those totals. SetPayment and NumberInvoice are
 * checked on their own, against visits and counters set up by hand, and NumberInvoice is seen to
 * advance the counter it used.
 */
using System.Collections.Generic;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Routes;
using Xunit;

namespace SydaRel.Infopoint.Tests.Server
{
    /// <summary>
    /// The totals the server keeps on a booked visit: items less their discounts, order comps and
    /// redeemed points, plus tax unless tax free and the tip; points earned at the tier's ratio.
    /// </summary>
    public class PaymentTotalsTests
    {
        /// <summary>
        /// Tier 2 earns five points per unit and is the only tier a customer here holds.
        /// </summary>
        private static readonly BusinessEntity Business = new BusinessEntity
        {
            Tiers = new List<Tier> { new Tier { Level = "1", PointsEarnRatio = 2 }, new Tier { Level = "2", PointsEarnRatio = 5 } }
        };

        [Fact]
        public void DiscountsCompsAndPointsComeOffTheSpendAndTaxAndTipAreAdded()
        {
            var request = Request(taxFree: false);
            var visit = new CustomerVisit();

            // Spend is 60 + 40 = 100, and the discount is 10 item + 5 order comp + 3 points = 18.
            // Tax is 5 + 3 = 8, so payment is 100 - 18 + 8 + 4 tip = 94. Points are 5 × 82 = 410,
            // on spend less discounts, without tax or tip.
            PaymentRoutes.SetTotals(visit, request, new CustomerPass { TierLevel = "2" }, Business);

            Assert.Equal(100m, visit.Spend);
            Assert.Equal(10m + 5m + 3m, visit.Discount);
            Assert.Equal(40m, visit.PointsRedeemed);
            Assert.Equal(8m, visit.Tax);
            Assert.Equal(100m - 18m + 8m + 4m, visit.PaymentAmount);
            Assert.Equal(5m * 82m, visit.BasePoints);
        }

        [Fact]
        public void ATaxFreeSaleToAWalkInPaysNoTaxAndEarnsNoPoints()
        {
            var visit = new CustomerVisit();

            // A null pass is a walk-in, with no tier and no points. TaxFree drops the 8 of tax,
            // giving 100 - 18 + 4 = 86.
            PaymentRoutes.SetTotals(visit, Request(taxFree: true), null, Business);

            Assert.Equal(0m, visit.Tax);
            Assert.Equal(100m - 18m + 4m, visit.PaymentAmount);
            Assert.Equal(0m, visit.BasePoints);
        }

        [Fact]
        public void APercentCardFeeIsWorkedOutOnTheAmountWithTaxAndTipAndIsAddedOnlyWhenIncluded()
        {
            // The card fee has a percent Value of 2.9 and a Constant of 0.30.
            var business = new BusinessEntity { FeeMethods = new List<FeeMethod> { new FeeMethod { PaymentMethod = PaymentMethodTypes.Card, Type = FeeTypes.Percent, Value = 2.9m, Constant = 0.30m } } };
            var kept = new CustomerVisit();
            var included = new CustomerVisit { IncludeFees = true };
            foreach (var visit in new[] { kept, included })
            {
                var request = Request(taxFree: true);
                // SetFees receives the visit and not the request, so the basket's items must be on
                // the visit for it.
                visit.ServiceItems = request.ServiceItems;
                PaymentRoutes.SetTotals(visit, request, null, business);
                PaymentRoutes.SetFees(visit, business, 2.5m);
            }

            // 3% (2.9 and a 0.04 share of 2.5) of 82 + 8 tax + 4 tip, plus 0.30.
            Assert.Equal((3.12m, 86m), (kept.Fees, kept.PaymentAmount));
            // The fee is recorded on both visits, but only IncludeFees adds it to the payment: 86
            // + 3.12 = 89.12.
            Assert.Equal((3.12m, 89.12m), (included.Fees, included.PaymentAmount));
        }

        [Fact]
        public void APartPaidBeforeStaysWithItsMethodAndTheMethodTakesTheRestUnlessTheVisitWasPaid()
        {
            // The visit totals 30 with 10 already paid by card. A Cash payment takes the remaining
            // 20 and the card part stays. Paid becomes true, and the description lists both parts
            // with two decimals.
            var deposit = new CustomerVisit { PaymentAmount = 30m, PaidAmount = 10m, CardPayment = 10m, PaymentDesc = "Card" };
            PaymentRoutes.SetPayment(deposit, new BookPaymentRequest { PaymentMethod = PaymentMethodTypes.Cash }, System.DateTime.UtcNow);
            Assert.Equal((true, 30m, 10m, 20m, "Card 10.00, Cash 20.00"), (deposit.Paid, deposit.PaidAmount, deposit.CardPayment, deposit.CashPayment, deposit.PaymentDesc));

            // On a visit already Paid, the earlier card and cash parts are cleared and the whole
            // 40 goes to UPI.
            var edited = new CustomerVisit { Paid = true, PaymentAmount = 40m, PaidAmount = 30m, CardPayment = 10m, CashPayment = 20m };
            PaymentRoutes.SetPayment(edited, new BookPaymentRequest { PaymentMethod = PaymentMethodTypes.Upi }, System.DateTime.UtcNow);
            Assert.Equal((40m, 0m, 0m, 40m), (edited.PaidAmount, edited.CardPayment, edited.CashPayment, edited.UpiPayment));
        }

        [Fact]
        public void AVisitIsNumberedFromItsInvoiceLabelsCounterOrTheBusinesssWhereTheBranchHasNoSuchLabel()
        {
            var business = new BusinessEntity { InvoiceNumber = 7 };
            var branch = new BranchLocation { InvoiceLabels = new List<InvoiceLabel> { new InvoiceLabel { Description = "Invoice", InvoiceNumber = 41 } } };

            var labelled = new CustomerVisit { InvoiceLabelDescription = "Invoice" };
            // The labelled visit takes its label's counter plus one, 41 → 42, and the label keeps
            // 42. The unlabelled visit falls back to the business counter instead, 7 → 8.
            PaymentRoutes.NumberInvoice(labelled, business, branch);
            var unlabelled = new CustomerVisit();
            PaymentRoutes.NumberInvoice(unlabelled, business, branch);

            Assert.Equal(("42", 42L), (labelled.InvoiceNumber, branch.InvoiceLabels[0].InvoiceNumber));
            Assert.Equal(("8", 8L), (unlabelled.InvoiceNumber, business.InvoiceNumber));
        }

        private static BookPaymentRequest Request(bool taxFree)
        {
            return new BookPaymentRequest
            {
                TaxFree = taxFree,
                Tip = 4m,
                ServiceItems = new List<ServiceItem>
                {
                    new ServiceItem { Quantity = 2, Price = 30m, TotalPrice = 60m, DiscountTotal = 10m, TaxAmount = 5m },
                    new ServiceItem { Quantity = 1, Price = 40m, TotalPrice = 40m, TaxAmount = 3m }
                },
                Comps = new List<Discount> { new Discount { OrderLevel = true, DiscountTotal = 5m }, new Discount { OrderLevel = false, DiscountTotal = 7m } },
                PointsRedemption = new Discount { PointsRedemption = true, Quantity = 40m, DiscountTotal = 3m }
            };
        }
    }
}
