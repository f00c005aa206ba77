/*
 * Turns a campaign's settings into display strings for its two halves, the condition a customer
 * must meet and the reward, and from those strings builds an SMS text. CampaignTypeChanged fills a
 * CampaignDoX for the condition and OfferTypeChanged fills a CampaignGetY for the reward. Both
 * take the same X and Y product lists; for a percent discount on a buy-X campaign with no Y
 * products, each one separately copies the X list as the reward list. GenerateMessage calls both
 * with message set to true, which switches the text pieces to the shapes its per-type templates
 * expect, while customText stops the creative lines from being filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Base.Core
{
    public static class CampaignHelperMethods
    {
        /// <summary>
        /// Fills the condition side from the campaign type; the offer type only decides whether the
        /// Y product and Y quantity fields are set here. CampaignTypeString may keep a "{0}"
        /// placeholder that is filled from XValue further down. For example, BuyXGetY with xval 3,
        /// one product described "Shirt" and message false gives CampaignTypeString "Buy {0}
        /// Shirts" and CreativeLine1 "Buy 3 Shirts".
        /// </summary>
        public static CampaignDoX CampaignTypeChanged(DateTime startTime, DateTime endTime, CampaignTypes selectedCampaignType, OfferTypes selectedOfferType, decimal xval, List<CampaignProduct> productsX, List<CampaignProduct> productsY, decimal yQtyVal, bool message = false, bool customText = false, string countryCode = "+91")
        {
            // Advertisement campaigns set only AdCampaign, so they keep these defaults and end
            // with an empty CreativeLine1.
            var doX = new CampaignDoX
            {
                InBetweenDays = GetDays(startTime, endTime),
                CampaignTypeString = string.Empty,
                ShowYQty = false,
                ShowProductX = false,
                ShowProductY = false,
                AdCampaign = false,
                IsMultiProductX = false,
                CreativeLine1Link = string.Empty
            };

            switch (selectedCampaignType)
            {
                case CampaignTypes.Advertisement:
                    doX.AdCampaign = true;
                    break;
                case CampaignTypes.BuyXGetY:
                    // A quantity of zero or below is shown as 1, so the text never asks to buy
                    // zero items.
                    if (xval <= decimal.Zero)
                    {
                        xval = 1;
                    }

                    doX.XValue = xval.ToString("N0");
                    doX.ShowProductX = true;
                    // Shows placeholder text when nothing is picked, a count when several products
                    // are picked, and otherwise the one product's description.
                    doX.StringProductX = !productsX.Any()
                        ? "Select Product"
                        : productsX.Count > 1
                            ? $"{productsX.Count} Products Selected"
                            : productsX.First().Description;

                    doX.IsMultiProductX = productsX.Count > 1;

                    if (message)
                    {
                        // With "+91" or "+971" the string is only the comma-joined product names,
                        // because the BuyXGetY SMS template writes "Buy" and XValue itself; other
                        // codes keep the "{0}" placeholder.
                        doX.CampaignTypeString = countryCode == "+91" || countryCode == "+971"
                            ? $"{string.Join(",", productsX?.Select(c => c.Description))}"
                            : $"Buy {{0}} {string.Join(",", productsX?.Select(c => c.Description))}";
                    }
                    else
                    {
                        // The plural is made by appending "s" when xval is above 1: xval 2 with
                        // "Cap" gives "Buy {0} Caps", and several products give "Buy {0} from
                        // these".
                        doX.CampaignTypeString = $"Buy {{0}} {(productsX.Count == 1 ? xval <= decimal.One ? productsX.FirstOrDefault()?.Description ?? string.Empty : $"{productsX.FirstOrDefault()?.Description ?? string.Empty}s" : "from these")}";
                    }

                    doX.CreativeLine1Link = productsX.Count > 1 ? "products" : string.Empty;

                    // The Y quantity is shown only for a percent discount, and a Y product for a
                    // percent discount or a free item.
                    doX.ShowYQty = selectedOfferType == OfferTypes.PercentDiscount;
                    doX.ShowProductY = selectedOfferType == OfferTypes.PercentDiscount || selectedOfferType == OfferTypes.Free;

                    if (doX.ShowYQty)
                    {
                        if (yQtyVal <= decimal.Zero)
                        {
                            yQtyVal = 1;
                        }

                        doX.YQuantity = yQtyVal.ToString("0.##");
                        doX.ShowProductY = true;

                        // With no reward products chosen, the reward defaults to a new list
                        // copying the X products, but only if at least one X product has the Item
                        // category.
                        if (!productsY.Any())
                        {
                            if (productsX.Any(c => c.Category == CampaignProductCategories.Item))
                            {
                                productsY = productsX.ToList();
                            }
                        }

                        doX.StringProductY = !productsY.Any()
                            ? "Select Product"
                            : productsY.Count > 1
                                ? $"{productsY.Count} Products Selected"
                                : productsY.FirstOrDefault().Description;

                        // Reads like the X text: one product with quantity 1 gives its
                        // description, quantity 2 gives "2 Shirts", and several products give
                        // "from these". YQuantity uses "0.##", so 1.5 shows as "1.5".
                        doX.OfferTypeString = $"{(productsY.Count == 1 ? yQtyVal <= decimal.One ? productsY.FirstOrDefault()?.Description ?? string.Empty : $"{doX.YQuantity} {productsY.FirstOrDefault()?.Description ?? string.Empty}s" : "from these")}";

                        doX.CreativeLine4Link = productsY.Count > 1 ? "products" : string.Empty;
                        doX.IsMultiProductY = productsY.Count > 1;
                    }
                    break;
                // Spend amounts are not clamped, and zero or less reads "any amount". For "+91" or
                // "+971" an amount of 500 gives ".500", which the SMS template appends to "Spend
                // Rs".
                case CampaignTypes.SpendXGetY:
                    if (message)
                    {
                        doX.CampaignTypeString = countryCode == "+91" || countryCode == "+971"
                            ? xval > decimal.Zero ? $".{xval:N0}" : " any amount"
                            : xval > decimal.Zero ? "Spend {0}" : "Spend any amount";
                    }
                    else
                    {
                        doX.CampaignTypeString = $"Spend{(xval > decimal.Zero ? " {0}" : " any amount")}";
                    }

                    // "C0" uses the current culture's currency symbol with no decimals; it reaches
                    // CreativeLine1 only when the type string holds "{0}".
                    doX.XValue = xval.ToString("C0");
                    break;
                case CampaignTypes.VisitXGetY:
                    if (xval <= decimal.Zero)
                    {
                        xval = 1;
                    }

                    // For "+91" and "+971" only the number is kept, since the SMS template adds
                    // "Visit" and "times".
                    if (message)
                    {
                        doX.CampaignTypeString = countryCode == "+91" || countryCode == "+971"
                            ? xval.ToString("N0")
                            : "Visit {0} " + (xval > decimal.One ? "times" : "time");
                    }
                    else
                    {
                        doX.CampaignTypeString = "Visit {0} " + (xval > decimal.One ? "times" : "time");
                    }
                    doX.XValue = xval.ToString("N0");
                    break;
            }

            if (!customText)
            {
                // Fills the placeholder with XValue, so "Spend {0}" and "$500" give "Spend $500";
                // strings without a placeholder are copied unchanged.
                doX.CreativeLine1 = doX.CampaignTypeString.Contains("{0}") ? string.Format(doX.CampaignTypeString, doX.XValue) : doX.CampaignTypeString;
                // The wording says "hours" when start and end share a date, which is exactly when
                // GetDays gives hours, and "days" otherwise.
                doX.CreativeLine2 = startTime.Date == endTime.Date ? $"in the next {doX.InBetweenDays} hours and" : $"in the next {doX.InBetweenDays} days and";
            }

            // IsMultiProductX is set only in the buy case, but this flag is set for every type.
            // ProductsY returns the copied X list when the default above applied, not the caller's
            // list.
            doX.ShowProductXAny = productsX.Count > 1;
            doX.ProductsX = productsX;
            doX.ProductsY = productsY;

            return doX;
        }

        /// <summary>
        /// Fills the reward side from the offer type; the campaign type matters only for a percent
        /// discount. YValue and OfferTypeString become CreativeLine3 "Get {YValue}" and a
        /// lower-cased CreativeLine4. In an en-US culture, Cash with yval 50 gives "Get $50" and
        /// "cash", Multiplier 2 gives "Get 2x" and "points", and Points 100 gives "Get 100" and
        /// "bonus points".
        /// </summary>
        public static CampaignGetY OfferTypeChanged(OfferTypes selectedOfferType, CampaignTypes selectedCampaignType, decimal yval, decimal yQtyVal, List<CampaignProduct> productsX, List<CampaignProduct> productsY, bool message = false, bool customText = false)
        {
            var getY = new CampaignGetY
            {
                OfferTypeString = string.Empty,
                ShowYQty = false,
                ShowProductY = false,
                IsMultiProductY = false,
                CreativeLine4Link = string.Empty
            };

            switch (selectedOfferType)
            {
                case OfferTypes.Cash:
                    getY.OfferTypeString = "Cash";
                    getY.YValue = yval.ToString("C0");
                    break;
                case OfferTypes.Free:
                    // No format string is used here, so the decimal keeps its stored scale: 2.00
                    // gives "2.00 Free". Zero or less reads just "Free".
                    getY.YValue = yval > decimal.Zero ? $"{yval} Free" : "Free";
                    getY.ShowProductY = true;
                    getY.StringProductY = !productsY.Any()
                        ? "Select Product"
                        : productsY?.Count > 1
                            ? $"{productsY?.Count} Products Selected"
                            : productsY?.FirstOrDefault()?.Description;

                    if (message)
                    {
                        // In message mode every Y product is listed, comma-joined, for the SMS
                        // template; otherwise the text is one description or "from these".
                        getY.OfferTypeString = $"{string.Join(",", productsY?.Select(c => c.Description))}";
                    }
                    else
                    {
                        getY.OfferTypeString = productsY.Count == 1 ? productsY.FirstOrDefault()?.Description ?? string.Empty : "from these";
                    }

                    getY.CreativeLine4Link = productsY.Count > 1 ? "products" : string.Empty;
                    getY.IsMultiProductY = productsY.Count > 1;
                    break;
                case OfferTypes.Multiplier:
                    getY.OfferTypeString = "Points";
                    getY.YValue = $"{yval}x";
                    break;
                case OfferTypes.PercentDiscount:
                    getY.OfferTypeString = "Discount";
                    getY.YValue = $"{yval:0.##}% Off";
                    // The Y quantity applies only to buy-X campaigns. There, the product text
                    // below replaces "Discount" as OfferTypeString, so CreativeLine4 names the
                    // product instead of the discount.
                    getY.ShowYQty = selectedCampaignType == CampaignTypes.BuyXGetY;

                    if (getY.ShowYQty)
                    {
                        if (yQtyVal <= decimal.Zero)
                        {
                            yQtyVal = 1;
                        }

                        getY.YQuantity = yQtyVal.ToString("0.##");
                        getY.ShowProductY = true;

                        // Applies the same default as CampaignTypeChanged, on this method's own
                        // parameter, so both results agree on the reward list without changing the
                        // caller's list.
                        if (!productsY.Any())
                        {
                            if (productsX.Any(c => c.Category == CampaignProductCategories.Item))
                            {
                                productsY = productsX.ToList();
                            }
                        }

                        getY.StringProductY = !productsY.Any()
                            ? "Select Product"
                            : productsY.Count > 1
                                ? $"{productsY.Count} Products Selected"
                                : productsY.First().Description;

                        getY.OfferTypeString = $"{(productsY.Count == 1 ? yQtyVal <= decimal.One ? productsY.FirstOrDefault()?.Description ?? string.Empty : $"{getY.YQuantity} {productsY.FirstOrDefault()?.Description ?? string.Empty}s" : "from these")}";

                        getY.CreativeLine4Link = productsY.Count > 1 ? "products" : string.Empty;
                        getY.IsMultiProductY = productsY.Count > 1;
                    }
                    break;
                case OfferTypes.Points:
                    getY.OfferTypeString = "Bonus Points";
                    getY.YValue = yval.ToString("N0");
                    break;
            }

            if (!customText)
            {
                getY.CreativeLine3 = $"Get {getY.YValue}";
                // Lower-casing also applies to product names, so "2 Shirts" becomes "2 shirts".
                getY.CreativeLine4 = getY.OfferTypeString.ToLower();
            }

            getY.ProductsX = productsX;
            getY.ProductsY = productsY;

            return getY;
        }

        /// <summary>
        /// A span within one calendar date is given in hours, otherwise in days, each rounded with
        /// "N0". For example, 10:00 to 16:00 on one day gives "6", and the 1st at 09:00 to the 4th
        /// at 09:00 gives "3". A span over midnight is counted in days, so 22:00 to 02:00 gives
        /// "0".
        /// </summary>
        private static string GetDays(DateTime campaignStart, DateTime campaignEnd)
        {
            return campaignStart.Date == campaignEnd.Date ? campaignEnd.Subtract(campaignStart).TotalHours.ToString("N0") : campaignEnd.Subtract(campaignStart).TotalDays.ToString("N0");
        }

        /// <summary>
        /// Returns an empty string for a null campaign, a blank company name, a country code other
        /// than "+91" or "+971", or a campaign type with no template, such as Advertisement. The
        /// campaign's CustomMessage is passed as customText, which affects only the creative lines,
        /// not the pieces the templates read.
        /// </summary>
        public static string GenerateMessage(Campaign campaign, string companyName, string countryCode)
        {
            if (campaign == null || string.IsNullOrWhiteSpace(companyName))
            {
                return string.Empty;
            }

            var doX = CampaignTypeChanged(campaign.Start, campaign.End, campaign.Type, campaign.OfferType, campaign.XValue, campaign.ProductsX, campaign.ProductsY, campaign.YQuantity, true, campaign.CustomMessage, countryCode);
            var getY = OfferTypeChanged(campaign.OfferType, campaign.Type, campaign.OfferValue, campaign.YQuantity, campaign.ProductsX, campaign.ProductsY, true, campaign.CustomMessage);


            var message = string.Empty;
            // InBetweenDays counts hours when start and end share a date.
            var period = campaign.Start.Date == campaign.End.Date ? "hours" : "days";

            // These are the same two codes for which the helpers' message branches return bare
            // names and numbers for the templates to wrap.
            if (countryCode == "+91" || countryCode == "+971")
            {
                switch (campaign.Type)
                {
                    case CampaignTypes.BuyXGetY:
                        message = GetMessageForBuyXGetYIN(doX, getY, companyName, period);
                        break;

                    case CampaignTypes.SpendXGetY:
                        message = GetMessageForSpendXGetYIN(doX, getY, companyName, period);
                        break;

                    case CampaignTypes.VisitXGetY:
                        message = GetMessageForVisitXGetYIN(doX, getY, companyName, period);
                        break;
                }
            }

            return message;
        }

        /// <summary>
        /// Builds the SMS text on a fixed template. The boilerplate text i.e. 'Special offer from',
        /// 'in the next' and 'and Get', and the closing 'XUVI' heading, are not to be changed.
        /// </summary>
        private static string GetMessageForBuyXGetYIN(CampaignDoX doX, CampaignGetY getY, string companyName, string period)
        {
            // For example, XValue "2", CampaignTypeString "Shirt,Cap", 3 days, YValue "1 Free" and
            // OfferTypeString "Shirt" give "Special offer from Store Buy 2 Shirt,Cap from us in
            // the next 3 days and Get 1 Free Shirt - XUVI".
            return $"Special offer from {companyName} Buy {doX.XValue} {doX.CampaignTypeString} from us in the next {doX.InBetweenDays} {period} and Get {getY.YValue} {getY.OfferTypeString} - XUVI";
        }

        private static string GetMessageForSpendXGetYIN(CampaignDoX doX, CampaignGetY getY, string companyName, string period)
        {
            // CampaignTypeString already holds ".500" or " any amount", giving "Spend Rs.500" or
            // "Spend Rs any amount".
            return $"Special offer from {companyName} Spend Rs{doX.CampaignTypeString} in the next {doX.InBetweenDays} {period} and Get {getY.YValue} {getY.OfferTypeString} - XUVI";
        }

        private static string GetMessageForVisitXGetYIN(CampaignDoX doX, CampaignGetY getY, string companyName, string period)
        {
            // CampaignTypeString holds the visit count alone, so "3" gives "Visit 3 times".
            return $"Special offer from {companyName} Visit {doX.CampaignTypeString} times in the next {doX.InBetweenDays} {period} and Get {getY.YValue} {getY.OfferTypeString} - XUVI";
        }
    }
}
