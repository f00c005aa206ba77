/*
 * Tests the wording CampaignHelperMethods builds for a campaign. CampaignTypeChanged fills the
 * half saying what the customer must buy, spend or visit, and for how long. OfferTypeChanged fills
 * the half giving the reward, and GenerateMessage writes a whole SMS from a Campaign. The calls
 * run inside InUsCulture, which swaps the current culture and restores it afterwards, except the
 * two that are expected to give an empty string. Products builds the CampaignProduct lists the
 * cases pass in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base.Struct;
using Xunit;

namespace SydaRel.Infopoint.Tests.Base
{
    /// <summary>
    /// Wording of a campaign's offer. Amounts are formatted in the current culture, set to en-US
    /// here, so "C0" gives "$500".
    /// </summary>
    public class CampaignHelperMethodsTests
    {
        /// <summary>
        /// A fixed start, so spans built from it (three days, or 31 days 14 hours) give the same
        /// counts on every run.
        /// </summary>
        private static readonly DateTime PastStart = new DateTime(2024, 1, 1, 9, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// X is the quantity to buy. A quantity of 0 still reads as 1. Two or more products replace
        /// the product name with a count, and set the multi-product flag and its "products" link.
        /// </summary>
        [Theory]
        [InlineData(3, "Pen", "3", "Buy {0} Pens", "Buy 3 Pens", "Pen")]
        [InlineData(0, "Pen", "1", "Buy {0} Pen", "Buy 1 Pen", "Pen")]
        [InlineData(2, "Pen,Ink", "2", "Buy {0} from these", "Buy 2 from these", "2 Products Selected")]
        public void BuyWordingCountsAndPluralisesTheXProducts(int xValue, string productNames, string expectedXValue, string expectedTypeString, string expectedLine1, string expectedStringProductX)
        {
            // Split(',') makes one product per name, so "Pen,Ink" gives two.
            var productsX = Products(CampaignProductCategories.Item, productNames.Split(','));
            // The last argument, 1, is the Y quantity. ShowYQty is expected false for this Free
            // offer, unlike the percent-discount case below.
            var doX = InUsCulture(() => CampaignHelperMethods.CampaignTypeChanged(PastStart, PastStart.AddDays(3), CampaignTypes.BuyXGetY, OfferTypes.Free, xValue, productsX, new List<CampaignProduct>(), 1));

            Assert.Equal(expectedXValue, doX.XValue);
            Assert.Equal(expectedTypeString, doX.CampaignTypeString);
            Assert.Equal(expectedLine1, doX.CreativeLine1);
            Assert.Equal(expectedStringProductX, doX.StringProductX);
            Assert.Equal(productsX.Count > 1, doX.IsMultiProductX);
            Assert.Equal(productsX.Count > 1 ? "products" : string.Empty, doX.CreativeLine1Link);
            Assert.True(doX.ShowProductX);
            Assert.True(doX.ShowProductY);
            Assert.False(doX.ShowYQty);
        }

        /// <summary>
        /// With no Y product chosen, a percent discount on Buy X falls back to a copy of the X
        /// products when one of them is an item; both halves of the wording share this rule.
        /// </summary>
        [Theory]
        [InlineData(CampaignProductCategories.Item, 0, "1", "Pen", "Pen")]
        [InlineData(CampaignProductCategories.Item, 2, "2", "Pen", "2 Pens")]
        [InlineData(CampaignProductCategories.Class, 1, "1", "Select Product", "from these")]
        public void PercentDiscountOnBuyTakesYFromXItemsInBothHalves(CampaignProductCategories category, int yQuantity, string expectedYQuantity, string expectedStringProductY, string expectedOfferTypeString)
        {
            // One product named Pen in every case; only its category changes.
            var productsX = Products(category, "Pen");
            var productsY = new List<CampaignProduct>();
            var doX = InUsCulture(() => CampaignHelperMethods.CampaignTypeChanged(PastStart, PastStart.AddDays(3), CampaignTypes.BuyXGetY, OfferTypes.PercentDiscount, 1, productsX, productsY, yQuantity));
            // OfferTypeChanged takes the same inputs in its own order (offer, campaign type, offer
            // value 10, Y quantity, X list, Y list), so both halves see the same empty Y list.
            var getY = InUsCulture(() => CampaignHelperMethods.OfferTypeChanged(OfferTypes.PercentDiscount, CampaignTypes.BuyXGetY, 10, yQuantity, productsX, productsY));

            // Both halves must agree. With an item in X, Y becomes that item: Pen, or "2 Pens" for
            // quantity 2, and 0 reads as 1. With a class in X, Y stays empty and asks for a
            // product.
            foreach (CampaignHelperBase half in new CampaignHelperBase[] { doX, getY })
            {
                Assert.True(half.ShowYQty);
                Assert.True(half.ShowProductY);
                Assert.Equal(expectedYQuantity, half.YQuantity);
                Assert.Equal(expectedStringProductY, half.StringProductY);
                Assert.Equal(expectedOfferTypeString, half.OfferTypeString);
                Assert.Equal(category == CampaignProductCategories.Item ? 1 : 0, half.ProductsY.Count);
            }
            // The caller's empty Y list is left untouched by both calls, so the fallback lives
            // only in the result.
            Assert.Empty(productsY);
        }

        /// <summary>
        /// XValue follows the current culture (en-US here), not the country code, so +91 still
        /// gives "$500". Message mode with +91 or +971 drops the spend or visit words from the type
        /// string and the first line; with +1 it changes nothing. A spend of 0 reads as any amount,
        /// and a visit count of 0 as 1 time.
        /// </summary>
        [Theory]
        [InlineData(CampaignTypes.SpendXGetY, 500, false, "+1", "$500", "Spend {0}", "Spend $500")]
        [InlineData(CampaignTypes.SpendXGetY, 0, false, "+1", "$0", "Spend any amount", "Spend any amount")]
        [InlineData(CampaignTypes.SpendXGetY, 500, true, "+91", "$500", ".500", ".500")]
        [InlineData(CampaignTypes.SpendXGetY, 500, true, "+1", "$500", "Spend {0}", "Spend $500")]
        [InlineData(CampaignTypes.VisitXGetY, 0, false, "+91", "1", "Visit {0} time", "Visit 1 time")]
        [InlineData(CampaignTypes.VisitXGetY, 3, false, "+91", "3", "Visit {0} times", "Visit 3 times")]
        [InlineData(CampaignTypes.VisitXGetY, 3, true, "+971", "3", "3", "3")]
        [InlineData(CampaignTypes.VisitXGetY, 3, true, "+1", "3", "Visit {0} times", "Visit 3 times")]
        public void SpendAndVisitWordingDependsOnMessageModeAndCountry(CampaignTypes type, int xValue, bool message, string countryCode, string expectedXValue, string expectedTypeString, string expectedLine1)
        {
            // The trailing arguments are message mode, custom text (off) and the country code.
            var doX = InUsCulture(() => CampaignHelperMethods.CampaignTypeChanged(PastStart, PastStart.AddDays(3), type, OfferTypes.Cash, xValue, new List<CampaignProduct>(), new List<CampaignProduct>(), 0, message, false, countryCode));

            Assert.Equal(expectedXValue, doX.XValue);
            Assert.Equal(expectedTypeString, doX.CampaignTypeString);
            Assert.Equal(expectedLine1, doX.CreativeLine1);
        }

        /// <summary>
        /// A campaign within one date counts hours, otherwise days, rounded: 1 January 09:00 to
        /// 1 February 23:00 is 31.6 days and reads as 32.
        /// </summary>
        [Theory]
        [InlineData(true, "12", "in the next 12 hours and")]
        [InlineData(false, "32", "in the next 32 days and")]
        public void DurationIsInHoursWithinOneDateElseInDays(bool laterToday, string expectedDays, string expectedLine2)
        {
            // A start ten days ahead at 09:00 and an end twelve hours later share one date, so the
            // count is in hours. Otherwise the span from PastStart runs 31 days 14 hours.
            var start = laterToday ? DateTime.UtcNow.Date.AddDays(10).AddHours(9) : PastStart;
            var end = laterToday ? start.AddHours(12) : start.AddDays(31).AddHours(14);
            var doX = InUsCulture(() => CampaignHelperMethods.CampaignTypeChanged(start, end, CampaignTypes.Advertisement, OfferTypes.Cash, 0, new List<CampaignProduct>(), new List<CampaignProduct>(), 0));

            // An Advertisement campaign sets AdCampaign, and its second line carries only the
            // duration.
            Assert.True(doX.AdCampaign);
            Assert.Equal(expectedDays, doX.InBetweenDays);
            Assert.Equal(expectedLine2, doX.CreativeLine2);
        }

        /// <summary>
        /// A campaign that started three days ago and ends today at 23:00 still counts days.
        /// </summary>
        [Fact]
        public void ACampaignThatStartedDaysAgoAndEndsTodayIsInDays()
        {
            // The start is midnight three days ago and the end is 23:00 today, 3 days 23 hours
            // apart, which rounds to 4. The end falling today does not switch the count to hours.
            var start = DateTime.UtcNow.Date.AddDays(-3);
            var doX = InUsCulture(() => CampaignHelperMethods.CampaignTypeChanged(start, start.AddDays(3).AddHours(23), CampaignTypes.Advertisement, OfferTypes.Cash, 0, new List<CampaignProduct>(), new List<CampaignProduct>(), 0));

            Assert.Equal("in the next 4 days and", doX.CreativeLine2);
        }

        /// <summary>
        /// Cash formats as currency. Free adds a count only when it is non-zero. Multiplier appends
        /// x. PercentDiscount keeps the decimal (12.5) and adds "% Off". Points is the bare number.
        /// CreativeLine4 is the offer type string in lower case.
        /// </summary>
        [Theory]
        [InlineData(OfferTypes.Cash, 50, "Cash", "$50", "cash")]
        [InlineData(OfferTypes.Free, 0, "Pencil", "Free", "pencil")]
        [InlineData(OfferTypes.Free, 2, "Pencil", "2 Free", "pencil")]
        [InlineData(OfferTypes.Multiplier, 2, "Points", "2x", "points")]
        [InlineData(OfferTypes.PercentDiscount, 12.5, "Discount", "12.5% Off", "discount")]
        [InlineData(OfferTypes.Points, 100, "Bonus Points", "100", "bonus points")]
        public void RewardWordingFollowsTheOfferType(OfferTypes offerType, double offerValue, string expectedOfferTypeString, string expectedYValue, string expectedLine4)
        {
            // InlineData cannot carry a decimal, so the value arrives as a double and is cast;
            // 12.5 converts exactly.
            var getY = InUsCulture(() => CampaignHelperMethods.OfferTypeChanged(offerType, CampaignTypes.SpendXGetY, (decimal)offerValue, 1, Products(CampaignProductCategories.Item, "Pen"), Products(CampaignProductCategories.Item, "Pencil")));

            Assert.Equal(expectedOfferTypeString, getY.OfferTypeString);
            Assert.Equal(expectedYValue, getY.YValue);
            Assert.Equal("Get " + expectedYValue, getY.CreativeLine3);
            Assert.Equal(expectedLine4, getY.CreativeLine4);
            Assert.False(getY.ShowYQty);
        }

        /// <summary>
        /// With custom text on, neither half writes its creative lines; they stay null rather than
        /// empty.
        /// </summary>
        [Fact]
        public void CustomTextLeavesTheCreativeLinesUnset()
        {
            var doX = InUsCulture(() => CampaignHelperMethods.CampaignTypeChanged(PastStart, PastStart.AddDays(3), CampaignTypes.SpendXGetY, OfferTypes.Cash, 500, new List<CampaignProduct>(), new List<CampaignProduct>(), 0, customText: true));
            var getY = InUsCulture(() => CampaignHelperMethods.OfferTypeChanged(OfferTypes.Cash, CampaignTypes.SpendXGetY, 50, 0, new List<CampaignProduct>(), new List<CampaignProduct>(), customText: true));

            Assert.Null(doX.CreativeLine1);
            Assert.Null(doX.CreativeLine2);
            Assert.Null(getY.CreativeLine3);
            Assert.Null(getY.CreativeLine4);
        }

        /// <summary>
        /// The text is the company name, the first line, the duration, "Get", the reward and a
        /// fixed suffix. Here +91 writes the spend as Rs.500, where the wording test gives "$500"
        /// in the same culture. Buy 2 reads "2 Pen", without the plural the wording test gives.
        /// </summary>
        [Theory]
        [InlineData(CampaignTypes.BuyXGetY, OfferTypes.Free, 2, 1, "+91", "Special offer from Acme Motors Buy 2 Pen from us in the next 3 days and Get 1 Free Pencil - XUVI")]
        [InlineData(CampaignTypes.SpendXGetY, OfferTypes.PercentDiscount, 500, 10, "+91", "Special offer from Acme Motors Spend Rs.500 in the next 3 days and Get 10% Off Discount - XUVI")]
        [InlineData(CampaignTypes.VisitXGetY, OfferTypes.Points, 5, 100, "+971", "Special offer from Acme Motors Visit 5 times in the next 3 days and Get 100 Bonus Points - XUVI")]
        [InlineData(CampaignTypes.VisitXGetY, OfferTypes.Points, 5, 100, "+1", "")]
        [InlineData(CampaignTypes.Advertisement, OfferTypes.Cash, 0, 0, "+91", "")]
        public void SmsIsWrittenOnlyForIndiaAndTheEmiratesAndOnlyForOfferCampaigns(CampaignTypes type, OfferTypes offerType, int xValue, int offerValue, string countryCode, string expected)
        {
            // YQuantity is 1, with one product on each side. OfferValue is the reward: 1 free,
            // 10%, or 100 points.
            var campaign = new Campaign
            {
                Start = PastStart,
                End = PastStart.AddDays(3),
                Type = type,
                OfferType = offerType,
                XValue = xValue,
                OfferValue = offerValue,
                YQuantity = 1,
                ProductsX = Products(CampaignProductCategories.Item, "Pen"),
                ProductsY = Products(CampaignProductCategories.Item, "Pencil")
            };

            Assert.Equal(expected, InUsCulture(() => CampaignHelperMethods.GenerateMessage(campaign, "Acme Motors", countryCode)));
        }

        [Fact]
        public void ASameDayCampaignsSmsCountsHours()
        {
            // 09:00 to 21:00 on one date ten days ahead, so the SMS counts 12 hours. No products
            // or Y quantity are set, and the points reward still reads in full.
            var start = DateTime.UtcNow.Date.AddDays(10).AddHours(9);
            var campaign = new Campaign { Start = start, End = start.AddHours(12), Type = CampaignTypes.VisitXGetY, OfferType = OfferTypes.Points, XValue = 5, OfferValue = 100 };

            Assert.Equal("Special offer from Acme Motors Visit 5 times in the next 12 hours and Get 100 Bonus Points - XUVI", InUsCulture(() => CampaignHelperMethods.GenerateMessage(campaign, "Acme Motors", "+91")));
        }

        [Fact]
        public void NoSmsWithoutCampaignOrCompanyName()
        {
            var campaign = new Campaign { Start = PastStart, End = PastStart.AddDays(3), Type = CampaignTypes.SpendXGetY, OfferType = OfferTypes.Cash, XValue = 500 };

            // A null campaign and a blank company name each give an empty string without touching
            // the culture.
            Assert.Equal(string.Empty, CampaignHelperMethods.GenerateMessage(null, "Acme Motors", "+91"));
            Assert.Equal(string.Empty, CampaignHelperMethods.GenerateMessage(campaign, " ", "+91"));
        }

        private static List<CampaignProduct> Products(CampaignProductCategories category, params string[] descriptions)
        {
            // Description and Value both carry the name; every product in a list shares the one
            // category.
            return descriptions.Select(d => new CampaignProduct { Category = category, Description = d, Value = d }).ToList();
        }

        /// <summary>
        /// Swaps only CurrentCulture, not CurrentUICulture. The finally block restores it even when
        /// the call throws, so the culture set here is gone by the next test on this thread.
        /// </summary>
        private static T InUsCulture<T>(Func<T> action)
        {
            var previousCulture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                return action();
            }
            finally
            {
                CultureInfo.CurrentCulture = previousCulture;
            }
        }
    }
}
