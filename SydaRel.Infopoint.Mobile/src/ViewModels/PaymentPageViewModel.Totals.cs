/*
 * Computes the payment page totals from the service item list. It rebuilds each item's order-level
 * discounts, keeps one winning item-level discount per item, then spreads offers, order
 * complimentaries and points redemption over the items in proportion to their remaining price.
 * From those it derives tax, fees and the amount to pay. Each stage reads the balance left by the
 * stages before it, so their order decides the amounts. The file also works out card fees, checks
 * whether a Buy X Get Y campaign matches an item, and sends a sidecar visit request after the user
 * confirms.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.Core;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public partial class PaymentPageViewModel : ViewModelBase
    {
        #region Methods

        /// <summary>
        /// Changes each item's Discounts and DiscountTotal in place, and sets Total, Discount,
        /// SubTotal, Tax, CGST, SGST, Fees, PaymentAmount and the Value labels of non-cash offers;
        /// the loading dialog is hidden on both normal exits.
        /// </summary>
        private void SetTotals()
        {
            // With a null or empty list no total is touched, so the earlier values stay on screen.
            if (_serviceItemList == null || !_serviceItemList.Any())
            {
                UserDialogs.Instance.HideLoading();
                return;
            }

            // Total is the gross price before any discount and later caps Discount.
            Total = _serviceItemList.Sum(c => c.TotalPrice);

            //Remove existing order level discounts
            foreach (ServiceItem serviceItem in _serviceItemList)
            {
                // Order-level discounts are rebuilt below on every run, so stripping them first
                // keeps a repeat call from stacking them.
                serviceItem.Discounts.RemoveAll(c => c.OrderLevel);
                serviceItem.DiscountTotal = serviceItem.Discounts.Sum(c => c.DiscountTotal);
            }

            // Runs after the clearing above and before the pruning below, which works on whatever
            // discounts each item then carries.
            ApplyDiscountsFromAMCBenefitsAndCampaigns();

            List<Discount> allOrderLevelDiscounts = new List<Discount>();

            foreach (ServiceItem serviceItem in _serviceItemList)
            {
                // Only competing discounts are pruned, and only when there are two or more;
                // complimentary, Promotion and order-level discounts are never touched here.
                if (serviceItem?.Discounts?.Where(d => !d.OrderLevel && !d.Complimentary && d.CampaignType != CampaignTypes.Promotion).Count() > 1)
                {
                    List<Discount> discounts = serviceItem.Discounts.
                                                Where(d => !d.OrderLevel && !d.Complimentary && d.CampaignType != CampaignTypes.Promotion).
                                                ToList();

                    bool first = true;

                    // Every competitor except the largest is zeroed, e.g. 30, 20 and 10 become 30,
                    // 0 and 0; on a tie the sort is stable, so the one earlier in the list keeps
                    // its value.
                    foreach (Discount discount in discounts.OrderByDescending(c => c.DiscountTotal).ToList())
                    {
                        if (first)
                        {
                            first = false;
                            continue;
                        }

                        discount.DiscountTotal = decimal.Zero;
                    }

                    // If a discount comes back, the competitors are replaced by that single entry;
                    // if not, the zeroed entries stay in the list and add nothing to the total.
                    Discount bigDiscount = GetBiggestDiscount(discounts, serviceItem.ProductId);

                    if (bigDiscount != null)
                    {
                        serviceItem.Discounts.RemoveAll(d => !d.OrderLevel && !d.Complimentary && d.CampaignType != CampaignTypes.Promotion);
                        serviceItem.Discounts.Add(bigDiscount);
                    }

                    // Recomputed because the loop above changed the DiscountTotal values it sums.
                    serviceItem.DiscountTotal = serviceItem.Discounts.Sum(d => d.DiscountTotal);
                }

                // The first pass moves every order-level discount of the item into
                // allOrderLevelDiscounts and strips it; any later pass finds none left and adds
                // nothing.
                foreach (Discount discount in serviceItem.Discounts.Where(c => c.OrderLevel).ToList())
                {
                    allOrderLevelDiscounts.AddRange(serviceItem.Discounts.Where(c => c.OrderLevel));
                    serviceItem.Discounts.RemoveAll(c => c.OrderLevel);
                    serviceItem.DiscountTotal = serviceItem.Discounts.Sum(c => c.DiscountTotal);
                }
            }

            // Each distinct non-blank campaign id is spread once, however many items carried it;
            // order-level discounts without a campaign id are dropped here.
            foreach (string campaignId in allOrderLevelDiscounts.Where(d => !string.IsNullOrWhiteSpace(d.CampaignId)).Select(d => d.CampaignId).Distinct())
            {
                // Campaign ids with no matching offer are not spread again.
                OfferViewModel offer = Offers.FirstOrDefault(o => o.CampaignId == campaignId);

                if (offer != null)
                {
                    // An amount offer is turned into a percent of the remaining order so it can be
                    // spread across items, e.g. 10.00 off a 200.00 order gives 5, so each item
                    // loses 5% of its remaining price.
                    decimal offerValue = offer.OfferType == OfferTypes.Cash ?
                        PercentOfBalance(offer.OfferValue, _serviceItemList.Sum(c => (c.TotalPrice - c.DiscountTotal))) :
                        offer.OfferValue;

                    // && binds tighter than ||, so items holding a campaign cash discount or an
                    // AMC cash-discount benefit are skipped. The percent is fixed before the loop,
                    // but each item's share uses its own remaining price, e.g. 5% of an item with
                    // 120.00 remaining is 6.00.
                    foreach (ServiceItem serviceItem in _serviceItemList.Where(s => !s.Discounts.Any(d => d.OffersClassificationType == OffersClassificationType.Campaign && d.DiscountType == OfferTypes.Cash || d.OffersClassificationType == OffersClassificationType.AMC && d.BenefitType == AMCBenefitType.CashDiscount)))
                    {
                        // For a cash offer DiscountValue holds the derived percent, not the offer
                        // amount.
                        Discount discount = new Discount
                        {
                            CampaignId = offer.CampaignId,
                            CampaignType = offer.CampaignType,
                            Description = offer.Name,
                            DescriptionDetail = offer.Type,
                            DiscountTotal = Math.Round(((serviceItem.TotalPrice - serviceItem.DiscountTotal) * offerValue / 100), 2),
                            OffersClassificationType = offer.OffersClassificationType,
                            DiscountType = offer.OfferType,
                            DiscountValue = offerValue,
                            OrderLevel = true
                        };

                        serviceItem.Discounts.Add(discount);
                        serviceItem.DiscountTotal = serviceItem.Discounts.Sum(c => c.DiscountTotal);
                    }
                }
            }

            decimal offerValuesSum;

            // Cash offers and AMC cash-discount benefits keep whatever Value label they already
            // had.
            foreach (OfferViewModel offer in Offers.Where(o => o.OfferType != OfferTypes.Cash && o.AMCBenefitType != AMCBenefitType.CashDiscount))
            {
                switch (offer.OffersClassificationType)
                {
                    case OffersClassificationType.Campaign:
                        // Adds every discount with this campaign id across all items, e.g. 3.33 +
                        // 3.33 + 3.34 shows as 10.00 in the current culture's currency format.
                        offerValuesSum =
                            Math.Round(_serviceItemList.
                                       Where(s => s.Discounts.Any(d => d.CampaignId == offer.CampaignId)).
                                       SelectMany(s => s.Discounts).
                                       Where(d => d.CampaignId == offer.CampaignId).
                                       Sum(d => d.DiscountTotal), 2);

                        offer.Value = offerValuesSum.ToString("C2");
                        break;

                    case OffersClassificationType.AMC:
                        // AMC labels match both campaign and benefit id, so two benefits of one
                        // campaign each get their own total.
                        offerValuesSum =
                            Math.Round(_serviceItemList.
                                       Where(s => s.Discounts.Any(d => d.CampaignId == offer.CampaignId && d.BenefitId == offer.BenefitId)).
                                       SelectMany(s => s.Discounts).
                                       Where(d => d.CampaignId == offer.CampaignId && d.BenefitId == offer.BenefitId).
                                       Sum(d => d.DiscountTotal), 2);

                        offer.Value = offerValuesSum.ToString("C2");
                        break;
                }
            }

            foreach (Discount discount in _orderComps)
            {
                // Amount complimentaries are converted to a percent of what is left after offers,
                // so they must run after the offer spreading above.
                decimal discountValue = discount.DiscountType == OfferTypes.Cash ? PercentOfBalance(discount.DiscountValue, _serviceItemList.Sum(c => (c.TotalPrice - c.DiscountTotal))) : discount.DiscountValue;

                // Every item gets a share, with no skip, and because DiscountTotal is updated per
                // item, a later complimentary works on what earlier ones left.
                foreach (ServiceItem serviceItem in _serviceItemList)
                {
                    // DescriptionDetail shows the value as entered (15 as a percent reads 15.00 %,
                    // cash as whole currency), while DiscountValue holds the percent actually
                    // applied.
                    Discount discount2 = new Discount
                    {
                        Code = string.Format("{0}{1}", discount.DiscountType, discount.DiscountValue),
                        Complimentary = true,
                        Description = "Order Complimentary",
                        DescriptionDetail = $"{(discount.DiscountType == OfferTypes.PercentDiscount ? AppResources.StringPercentDiscount : AppResources.StringCashDiscount)} {(discount.DiscountType == OfferTypes.PercentDiscount ? (discount.DiscountValue / 100).ToString("P2") : discount.DiscountValue.ToString("C0"))}",
                        DiscountTotal = Math.Round(((serviceItem.TotalPrice - serviceItem.DiscountTotal) * discountValue / 100), 2),
                        DiscountType = discount.DiscountType,
                        DiscountValue = discountValue,
                        OrderLevel = true
                    };

                    serviceItem.Discounts.Add(discount2);
                    serviceItem.DiscountTotal = serviceItem.Discounts.Sum(c => c.DiscountTotal);
                }
            }

            // The balance after offers and complimentaries, which the points redemption is shared
            // over.
            decimal grandSum = _serviceItemList.Sum(c => c.TotalPrice - c.DiscountTotal);

            Discount pointsRedemption = GetPointsToRedeem();

            if (pointsRedemption != null)
            {
                // All three must be positive, which also keeps the two divisions below away from
                // zero; otherwise no points discount is added.
                if (pointsRedemption.DiscountTotal > decimal.Zero && pointsRedemption.DiscountValue > decimal.Zero && grandSum > decimal.Zero)
                {
                    // Currency per point, e.g. 50.00 for 500 points gives 0.1.
                    decimal pointToCurrencyRate = pointsRedemption.DiscountTotal / pointsRedemption.DiscountValue;

                    // e.g. 50.00 of a 400.00 balance gives 12.5; an item with 160.00 remaining
                    // then loses 20.00, worth 200 points at 0.1 each. Per-item rounding means the
                    // shares may not add up exactly to the redemption.
                    decimal pointsDiscountPercent = Math.Round(pointsRedemption.DiscountTotal / grandSum * 100, 2);

                    foreach (ServiceItem serviceItem in _serviceItemList)
                    {
                        decimal discountValue = Math.Round(((serviceItem.TotalPrice - serviceItem.DiscountTotal) * pointsDiscountPercent / 100), 2);
                        decimal pointsSlabPerProduct = Math.Round(discountValue / pointToCurrencyRate, 0);

                        Discount pointsDiscount = new Discount
                        {
                            CampaignId = pointsRedemption.CampaignId,
                            CampaignType = pointsRedemption.CampaignType,
                            Description = pointsRedemption.Description,
                            DescriptionDetail = string.Empty,
                            DiscountTotal = discountValue,
                            DiscountType = pointsRedemption.DiscountType,
                            DiscountValue = pointsDiscountPercent,
                            OrderLevel = true,
                            PointsRedemption = true,
                            Quantity = pointsSlabPerProduct
                        };

                        serviceItem.Discounts.Add(pointsDiscount);
                        serviceItem.DiscountTotal = serviceItem.Discounts.Sum(c => c.DiscountTotal);
                    }
                }
            }

            // Capped at Total so SubTotal cannot go negative, e.g. 120.00 of discounts on a 100.00
            // order gives Discount 100.00 and SubTotal 0.
            Discount = Math.Min(Math.Round(_serviceItemList.Sum(c => c.DiscountTotal), 2), Total);
            SubTotal = Total - Discount;

            foreach (ServiceItem item in _serviceItemList)
            {
                // Tax is charged on each item's discounted price, at the item's own rate or the
                // branch rate depending on the branch setting.
                item.TaxAmount = Math.Round((item.TotalPrice - item.DiscountTotal) * (App.Branch.CalculateTaxAtProductLevel() ?
                    (item.TaxPercent / 100) :
                    (App.Branch.TaxPercent / 100)), 2);
            }

            Tax = _serviceItemList.Sum(c => c.TaxAmount);

            // SGST takes the remainder so the two halves always add up to Tax, e.g. 10.05 splits
            // into 5.02 and 5.03 under decimal's round-half-to-even.
            CGST = Math.Round(Tax / 2, 2);
            SGST = Tax - CGST;

            // Fees are always computed on tax and tip too, but tax and fees reach PaymentAmount
            // only when their Included flags are set; amounts already Paid are subtracted.
            Fees = GetFees(SubTotal + Tax + Tip);
            PaymentAmount = SubTotal + (TaxIncluded ? Tax : decimal.Zero) + Tip - Paid + (FeesIncluded ? Fees : decimal.Zero);

            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// The percent an amount is of a balance: 10.00 of 200.00 gives 5. A zero balance leaves
        /// nothing to share, so the percent is then zero.
        /// </summary>
        private static decimal PercentOfBalance(decimal amount, decimal balance)
        {
            return balance == decimal.Zero ? decimal.Zero : amount / balance * 100;
        }

        private bool IsCampaignApplicable(ServiceItem serviceItem, Campaign campaign)
        {
            // Other campaigns apply to every item; Buy X Get Y campaigns need a match on one of
            // the listed categories.
            return campaign.Type != CampaignTypes.BuyXGetY || campaign.ProductsX.Any(p =>
            {
                switch (p.Category)
                {
                    case CampaignProductCategories.Class: return serviceItem.ProductClass == p.Value;
                    case CampaignProductCategories.Department: return serviceItem.ProductDepartment == p.Value;
                    case CampaignProductCategories.Fineline: return serviceItem.ProductFineline == p.Value;
                    // A product entry matches on either the product id or the product code.
                    case CampaignProductCategories.Product: return serviceItem.ProductId == p.Value || serviceItem.ProductCode == p.Value;
                    default: return false;
                }
            });
        }

        /// <summary>
        /// Uses the card fee method. Zero or negative amounts, or no card method, cost nothing;
        /// Fixed returns its Value whatever the amount.
        /// </summary>
        private decimal GetFees(decimal amount)
        {
            FeeMethod feeMethod = App.BusinessEntityConfiguration.FeeMethods.FirstOrDefault(c => c.PaymentMethod == PaymentMethodTypes.Card);
            decimal paymentProviderPercent = App.AppConfiguration.Options.PaymentProviderPercent;
            decimal additionalVPAYFee = 0.04M * paymentProviderPercent;

            if (amount <= 0 || feeMethod == null)
            {
                return 0.0M;
            }

            switch (feeMethod.Type)
            {
                case FeeTypes.Fixed:
                    return feeMethod.Value;

                case FeeTypes.Percent:
                    // The rate adds 0.04 times the provider percent, e.g. Value 2 with provider
                    // percent 2.5 gives 2.1%, so 100.00 yields 2.10 plus Constant.
                    return Math.Round(amount * ((feeMethod.Value + additionalVPAYFee) / 100), 2) + feeMethod.Constant;

                default:
                    return 0.0M;
            }
        }

        /// <summary>
        /// Blocks navigation for the whole dialog flow and re-enables it after a decline, a result
        /// or a caught error.
        /// </summary>
        private async void ProcessSidecar()
        {
            CanNavigate = false;

            if (await UserDialogs.Instance.ConfirmAsync(AppMessages.SidecarConfirmation, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
            {
                try
                {
                    UserDialogs.Instance.ShowLoading();

                    // A non-null visit is kept in _visit for the confirmation view; null is
                    // reported as customer not found.
                    CustomerVisit visit = await ServiceClient.PostAsync<WalletPayRequest, CustomerVisit>(MethodOperations.Create, "Post", "{0}/Customer/ConfirmVisitRequest", GetWalletPayRequest(), LocalSettings.DeviceInfo.Token);
                    UserDialogs.Instance.HideLoading();

                    if (visit != null)
                    {
                        _visit = visit;
                        ShowSidecarConfirmation = true;
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync(AppMessages.CustomerNotFound, AppResources.StringError, AppResources.StringOK);
                    }
                }
                catch (Exception ex)
                {
                    // Needed here because the HideLoading after the post is skipped when the post
                    // throws.
                    UserDialogs.Instance.HideLoading();

                    // The error is reported to App Center and its message shown only when the
                    // device has internet; otherwise the user sees the offline message.
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                        await UserDialogs.Instance.AlertAsync(ex.Message);
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                    }
                }
            }

            CanNavigate = true;
        }

        #endregion
    }
}
