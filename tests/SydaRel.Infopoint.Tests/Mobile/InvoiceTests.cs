/*
 * Builds a one-branch business and a paid visit of 46.50, installs them as the app's current
 * business and branch, and renders the invoice HTML through ProvisionalInvoiceHelper from an
 * InvoiceViewModel. The app-wide values are saved first and restored in a finally block, so later
 * tests see them as they were. A second theory calls ToIndianRupees directly, on amounts chosen to
 * hit zero, paise, lakhs and crores.
 */
using System;
using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xunit;

namespace SydaRel.Infopoint.Tests.Mobile
{
    /// <summary>
    /// The invoice of a paid visit from the template of the branch's country (what the payment
    /// page prints), and the Indian amount in words on it. In the phone collection, because the
    /// templates read the app's logged-in business and branch.
    /// </summary>
    [Collection("Phone")]
    public class InvoiceTests
    {
        /// <summary>
        /// Only the Indian branch should print the amount in words. For the other countries
        /// amountInWords is null, and the HTML must not contain "Rupees" anywhere.
        /// </summary>
        [Theory]
        [InlineData("+91", "IN", "Rupees Forty Six and Fifty Paise Only")]
        [InlineData("+971", "AE", null)]
        [InlineData("+1", "US", null)]
        public void APaidVisitsInvoiceComesFromItsCountrysTemplateWithTheAmountInWordsInIndia(string countryCode, string country, string amountInWords)
        {
            var business = new BusinessEntity
            {
                Id = "biz-bloom",
                CompanyName = "Bloom Salon",
                BranchLocations = new List<BranchLocation>
                {
                    new BranchLocation { BranchId = "br-main", BranchName = "Bloom Main", CountryCode = countryCode, Country = country, Address = "1 Main Road" }
                }
            };
            var visit = new CustomerVisit
            {
                Id = "v-1",
                BranchId = "br-main",
                CheckOut = DateTime.UtcNow,
                Paid = true,
                Spend = 46.50m,
                PaymentAmount = 46.50m,
                PaidAmount = 46.50m,
                ServiceItems = new List<ServiceItem> { new ServiceItem { ProductId = "p-cut", Description = "Haircut", Quantity = 1, Price = 46.50m, TotalPrice = 46.50m } }
            };
            var previousBusiness = App.BusinessEntityConfiguration;
            var previousBranch = App.Branch;
            App.BusinessEntityConfiguration = business;
            App.Branch = business.BranchLocations[0];
            try
            {
                var html = ProvisionalInvoiceHelper.InvoiceHtml(new InvoiceViewModel(business, new CustomerPass { UserName = "Ana Lima" }, visit));

                Assert.Contains("Haircut", html);
                Assert.Contains("Ana Lima", html);
                // Spend, PaymentAmount, PaidAmount and the line price all hold 46.50m, so the
                // invoice must show the amount with two decimals.
                Assert.Contains("46.50", html);
                Assert.Equal(amountInWords != null, html.Contains("Rupees"));
                if (amountInWords != null)
                {
                    Assert.Contains(amountInWords, html);
                }
            }
            finally
            {
                // Restoring in finally means a failed assertion cannot leave this test's business
                // as the app's current one for the next test in the collection.
                App.BusinessEntityConfiguration = previousBusiness;
                App.Branch = previousBranch;
            }
        }

        /// <summary>
        /// InlineData cannot hold decimals, so amounts arrive as doubles and are cast. 23000999.99
        /// splits into 2 crore (20,000,000), 30 lakh (3,000,000) and 999, plus 99 paise. 120050
        /// splits into 1 lakh, 20 thousand and 50, and the zero hundreds group is left out of the
        /// words.
        /// </summary>
        [Theory]
        [InlineData(0, "Rupees Zero Only")]
        [InlineData(19.05, "Rupees Nineteen and Five Paise Only")]
        [InlineData(120050, "Rupees One Lakh Twenty Thousand Fifty Only")]
        [InlineData(23000999.99, "Rupees Two Crore Thirty Lakh Nine Hundred Ninety Nine and Ninety Nine Paise Only")]
        public void IndianAmountsAreWrittenInCroresLakhsAndThousands(double amount, string words)
        {
            Assert.Equal(words, ((decimal)amount).ToIndianRupees(true));
        }
    }
}
