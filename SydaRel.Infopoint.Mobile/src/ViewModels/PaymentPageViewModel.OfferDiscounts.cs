/*
 * Applies and removes discounts on the payment page's service items. Selected, redeemable offers
 * that no item carries yet are turned into per-item Discount entries. AMC benefits go to the items
 * listed for that benefit. Campaigns are spread as order-level percentages over items that do not
 * already hold a free or cash-out discount. After each add or remove, an item's DiscountTotal is
 * re-summed from its Discounts list. Removing a comp reprices percentage order comps, then
 * refreshes totals, the item list and navigation.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using ZXing;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public partial class PaymentPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Takes a comp off the page. With no comp service item, it only drops the discount from
        /// Comps and resyncs _orderComps. Otherwise it also strips the comp from its service item
        /// and reprices percentage order comps against the new balances.
        /// </summary>
        private void RemoveComp(Discount serviceItemDiscount)
        {
            if (_compServiceItem == null)
            {
                Comps.Remove(serviceItemDiscount);
                // _orderComps is rebuilt as a new list so it matches Comps after the removal.
                _orderComps = Comps.ToList();
            }
            else
            {
                Comps.Remove(serviceItemDiscount);

                // The item is found by matching its ProductId against the comp's Code. If none
                // matches, only the order comps are repriced.
                var serviceItem =
                    _serviceItemList.FirstOrDefault(c =>
                        c.ProductId == serviceItemDiscount.Code);

                if (serviceItem != null)
                {
                    // Every discount on the item with the same Code is removed, not just this one
                    // instance. The total is then re-summed from what remains.
                    serviceItem.Discounts.RemoveAll(c => c.Code == serviceItemDiscount.Code);

                    serviceItem.DiscountTotal =
                        serviceItem.Discounts.Sum(c => c.DiscountTotal);
                }

                // Percentage order comps depend on the sum of all item balances (price minus
                // discounts), which just rose, so each is recomputed. A 10% comp on balances
                // totalling 150.00 becomes 15.00.
                foreach (var orderDiscount in _orderComps.Where(c => c.DiscountType == OfferTypes.PercentDiscount))
                {
                    orderDiscount.DiscountTotal = Math.Round(_serviceItemList.Sum(c => (c.TotalPrice - c.DiscountTotal)) * orderDiscount.DiscountValue / 100, 2);
                }
            }

            // The flag follows whatever is left in Comps, so removing the last comp clears it.
            IsCompsAdded = Comps.Any();

            SetTotals();
            UpdateServiceItems();
            CanNavigate = true;
        }

        /// <summary>
        /// Returns selected, redeemable offers that are not yet on any item. An AMC offer counts as
        /// present only when a discount shares both its CampaignId and BenefitId. Any other offer
        /// counts as present when a discount shares its CampaignId. The query is deferred and reads
        /// the items' discounts at the moment it is enumerated.
        /// </summary>
        private IEnumerable<OfferViewModel> GetOffers()
        {
            return Offers.Where(c => c.Selected && c.CanRedeem
                                     && !_serviceItemList.SelectMany(a => a.Discounts).Any(d =>
                                         c.OffersClassificationType == OffersClassificationType.AMC
                                         ? d.CampaignId == c.CampaignId
                                             && d.BenefitId == c.BenefitId
                                         :
                                         d.CampaignId == c.CampaignId));
        }

        /// <summary>
        /// Recomputes each discount's DiscountTotal from its selected offer and the checkout item's
        /// TotalPrice. The new values are written into the Discount objects themselves. It then
        /// returns the discount with the largest total, or null for an empty list.
        /// </summary>
        private Discount GetBiggestDiscount(List<Discount> discounts, string productId)
        {
            var serviceItem = _serviceItemCheckOutList.FirstOrDefault(s =>
                s.ProductId == productId);

            foreach (var discount in discounts)
            {
                // The offer is looked up by the discount's classification: AMC needs CampaignId
                // and BenefitId to match, others only CampaignId. A discount with no selected
                // offer keeps its old DiscountTotal but still competes.
                var deal =
                    discount.OffersClassificationType == OffersClassificationType.AMC
                        ? Offers.FirstOrDefault(o => o.Selected
                                                     && o.CampaignId == discount.CampaignId
                                                     && o.BenefitId == discount.BenefitId)
                        : Offers.FirstOrDefault(o => o.Selected
                                                     && o.CampaignId == discount.CampaignId);
                if (deal != null)
                {
                    switch (deal.OffersClassificationType)
                    {
                        case OffersClassificationType.Campaign:
                            {
                                if (discount.DiscountType == OfferTypes.Cash)
                                {
                                    // Cash campaigns give a fixed amount rounded to cents.
                                    discount.DiscountTotal = Math.Round(deal.OfferValue, 2);
                                }
                                else if (discount.DiscountType == OfferTypes.PercentDiscount)
                                {
                                    // The percentage is taken of the full item price and left
                                    // unrounded: 20% of 45.00 gives 9.00.
                                    discount.DiscountTotal = serviceItem.TotalPrice * deal.OfferValue / 100;
                                }

                                break;
                            }
                        case OffersClassificationType.AMC:
                            {

                                if (discount.BenefitType == AMCBenefitType.DiscountPercentage)
                                {
                                    // For Amc, DiscountPercentage is a percentage of the item price while
                                    // FlatDiscount is a fixed amount, the reverse of how the values
                                    // are named in the Campaign branch.
                                    discount.DiscountTotal = serviceItem.TotalPrice * deal.OfferValue / 100;
                                }
                                else if (discount.BenefitType == AMCBenefitType.FlatDiscount)
                                {
                                    discount.DiscountTotal = Math.Round(deal.OfferValue, 2);
                                }
                                break;
                            }
                    }
                }
            }

            // OrderByDescending is stable, so on a tie the discount earliest in the list wins.
            var biggestDiscount = discounts.OrderByDescending(c => c.DiscountTotal);

            return biggestDiscount?.FirstOrDefault();
        }

        /// <summary>
        /// Adds discounts from each not-yet-applied offer to the matching service items and
        /// refreshes each item's DiscountTotal as the sum of its discounts. Offers are handled in
        /// list order, and that order affects campaign discounts that follow.
        /// </summary>
        private void ApplyDiscountsFromAMCBenefitsAndCampaigns()
        {
            // GetOffers is deferred and checks item discounts, which this loop adds to. Copying
            // the offers to a list first fixes the set of offers before any are applied.
            var offers = GetOffers().ToList();

            foreach (var offer in offers)
            {
                if (offer.OffersClassificationType == OffersClassificationType.AMC)
                {
                    // Items for an AMC offer come from the first benefit entry with the same
                    // BenefitId. If there is no entry, or its list is empty, the offer adds
                    // nothing.
                    var applicableItems = _applicableServiceItems
                        .FirstOrDefault(c => c.BenefitId == offer.BenefitId)
                        ?.ApplicableItems;

                    if (applicableItems == null || !applicableItems.Any()) continue;

                    switch (offer.AMCBenefitType)
                    {
                        case AMCBenefitType.DiscountPercentage:
                            {
                                foreach (var applicableItem in applicableItems)
                                {
                                    var serviceItem =
                                        _serviceItemList.FirstOrDefault(c =>
                                            c.ProductId == applicableItem.ProductId);

                                    if (serviceItem != null)
                                    {
                                        // The percentage is taken of the item's TotalPrice, not
                                        // its balance, so earlier discounts don't shrink it: 15%
                                        // of 80.00 gives 12.00.
                                        decimal dicountValue = serviceItem.TotalPrice * offer.OfferValue / 100;

                                        // The display text is set on the offer itself and is
                                        // rewritten with the same value for each matching item.
                                        offer.Value =
                                            string.Format("{0}% {1}", offer.OfferValue, AppResources.StringOff);

                                        serviceItem.Discounts.Add(new Discount
                                        {
                                            CampaignId = offer.CampaignId,
                                            BenefitId = offer.BenefitId,
                                            BenefitType = offer.AMCBenefitType,
                                            Code = serviceItem.ProductId,
                                            OffersClassificationType = offer.OffersClassificationType,
                                            Description = offer.Name,
                                            DescriptionDetail = $"{AppResources.StringDiscount} {offer.OfferValue}% off",
                                            DiscountTotal = dicountValue,
                                            DiscountValue = offer.OfferValue
                                        });

                                        // The item's total is re-summed from all its discounts, so
                                        // it includes this one before any later offer reads it.
                                        serviceItem.DiscountTotal =
                                            serviceItem.Discounts.Sum(c =>
                                                c.DiscountTotal);
                                    }
                                }

                                break;
                            }
                        case AMCBenefitType.FlatDiscount:
                            {
                                foreach (var applicableItem in applicableItems)
                                {
                                    var serviceItem =
                                        _serviceItemList.FirstOrDefault(c =>
                                            c.ProductId == applicableItem.ProductId);

                                    if (serviceItem != null)
                                    {
                                        // A flat benefit gives the full OfferValue to each
                                        // applicable item, so 5.00 across three items totals
                                        // 15.00.
                                        decimal dicountValue = offer.OfferValue;

                                        offer.Value = (offer.OfferValue).ToString("C2");

                                        serviceItem.Discounts.Add(new Discount
                                        {
                                            CampaignId = offer.CampaignId,
                                            BenefitType = offer.AMCBenefitType,
                                            Code = serviceItem.ProductId,
                                            Description = offer.Name,
                                            BenefitId = offer.BenefitId,
                                            OffersClassificationType = offer.OffersClassificationType,
                                            DescriptionDetail = offer.OfferValue.ToString("C2") + " " + AppResources.StringCashback,
                                            DiscountTotal = dicountValue,
                                            DiscountValue = offer.OfferValue
                                        });

                                        serviceItem.DiscountTotal =
                                            serviceItem.Discounts.Sum(c =>
                                                c.DiscountTotal);
                                    }
                                }
                                break;
                            }
                    }
                }

                else if (offer.OffersClassificationType == OffersClassificationType.Campaign)
                {
                    // A campaign record is looked up only for locationless offers. When it stays
                    // null, no applicability filter is used and every eligible item takes the
                    // discount.
                    Campaign campaign = null;

                    if (offer.CampaignType == CampaignTypes.Locationless)
                    {
                        campaign = LocalSettings.Campaigns.FirstOrDefault(c => c.Id == offer.CampaignId);
                    }

                    // Items already holding a campaign's Free discount or an Amc Cash0Out benefit are
                    // skipped, so this order-level discount never stacks on them.
                    var eligibleItems = _serviceItemList.Where(s =>
                        !s.Discounts.Any(d =>
                            d.OffersClassificationType == OffersClassificationType.Campaign
                            && d.DiscountType == OfferTypes.Free
                            || d.OffersClassificationType == OffersClassificationType.AMC
                            && d.BenefitType == AMCBenefitType.Cash0Out)).ToList();

                    // An Amount offer is turned into a percentage of the remaining total of the
                    // items that take it, so it can be spread across them: 10.00 off a 200.00
                    // balance (price minus existing discounts) gives 5, and each item then gets 5%
                    // of its own balance. The sum is taken once, before any item gets this
                    // discount, so the 5% shares add back up to the 10.00.
                    var discount = offer.OfferType == OfferTypes.Cash
                        ? PercentOfBalance(offer.OfferValue, eligibleItems.Where(s => campaign == null || IsCampaignApplicable(s, campaign)).Sum(c => c.TotalPrice - c.DiscountTotal))
                        : offer.OfferValue;

                    // When a campaign record was found, items it does not apply to are skipped
                    // here, matching the filter used for the balance sum above.
                    foreach (var serviceItem in eligibleItems)
                    {
                        if (campaign != null && !IsCampaignApplicable(serviceItem, campaign))
                            continue;

                        // DiscountValue holds the percentage actually used, even for a Cash offer.
                        var serviceItemDiscount = new Discount
                        {
                            CampaignId = offer.CampaignId,
                            CampaignType = offer.CampaignType,
                            Description = offer.Name,
                            DescriptionDetail = offer.Type,
                            DiscountTotal = Math.Round(((serviceItem.TotalPrice - serviceItem.DiscountTotal) * discount) / 100, 2),
                            OffersClassificationType = offer.OffersClassificationType,
                            DiscountType = offer.OfferType,
                            DiscountValue = discount,
                            OrderLevel = true
                        };

                        serviceItem.Discounts.Add(serviceItemDiscount);

                        serviceItem.DiscountTotal =
                            serviceItem.Discounts.Sum(c =>
                                c.DiscountTotal);
                    }
                }
            }
        }
    }
}
