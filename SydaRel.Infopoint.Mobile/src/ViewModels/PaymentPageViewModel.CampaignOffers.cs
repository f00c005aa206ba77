/*
 * Builds the offers shown on the payment page from three sources: events on the customer's pass,
 * stored campaigns and the pass's unspent points balance. Each source's offer value is turned into
 * a currency amount using the matching tier's redemption and earn ratios and the basket figures
 * (Total and _serviceItemList). Event and campaign offers are added to Offers and passed straight
 * to SelectOfferAsync, while the points-balance offer is only added. When the user is anonymous,
 * or the pass tier matches no configured tier, only campaigns flagged Anonymous are considered,
 * with zero ratios. Tier configuration, Pass and the basket must be set before
 * InitAvailableDiscounts runs, because every eligibility check and amount reads them.
 */
using Newtonsoft.Json;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public partial class PaymentPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Fills Offers in a fixed order: pass events first, then segment-matched campaigns ordered
        /// by type, then the points balance. Because every event and campaign offer is selected as
        /// it is added, this order is also the order in which SelectOfferAsync sees them.
        /// </summary>
        private async Task InitAvailableDiscounts()
        {
            // Anonymous users skip the lookup entirely, so for them selectedTier is null and the
            // else-if branch below is taken. A pass whose TierLevel matches no configured tier
            // also falls through to that branch.
            var selectedTier = Anonymous ? null : App.BusinessEntityConfiguration.Tiers.FirstOrDefault(c => c.Level == Pass?.TierLevel);
            if (selectedTier != null)
            {
                if (Pass.Events?.Any() == true)
                {
                    // Every event on the pass becomes an offer with CampaignType Birthday,
                    // whatever its own Type is. Its Type's string form serves as both the
                    // CampaignId and the Name.
                    foreach (var birthday in Pass.Events)
                    {
                        if (birthday != null)
                        {
                            // valueTotal is the currency amount the offer is worth. value is the
                            // figure stored as OfferValue, and both are rounded to 2 places when
                            // the offer is built.
                            var valueTotal = 0.0M;
                            var value = 0.0M;
                            var discountStringOffer = string.Empty;
                            var discountValueOffer = string.Empty;
                            
                            switch (birthday.OfferType)
                            {
                                case OfferTypes.Points:
                                    // Points are converted to money through the redemption ratio:
                                    // 500 points with a ratio of 100 give 5.00. The display value
                                    // still shows the raw point count, here "500".
                                    valueTotal = birthday.OfferValue / selectedTier.PointsRedemptionRatio;
                                    value = birthday.OfferValue / selectedTier.PointsRedemptionRatio;
                                    discountStringOffer = $"{birthday.OfferValue:N0} {AppResources.StringPoints}";
                                    discountValueOffer = birthday.OfferValue.ToString("N0");
                                    break;
                                    
                                case OfferTypes.Cash:
                                    valueTotal = birthday.OfferValue;
                                    value = birthday.OfferValue;
                                    discountStringOffer = $"{birthday.OfferValue:C2} {AppResources.StringCash}";
                                    discountValueOffer = birthday.OfferValue.ToString("C2");
                                    break;
                                    
                                case OfferTypes.PercentDiscount:
                                    // valueTotal holds the money amount and value keeps the
                                    // percentage. With Total 80 and OfferValue 15, valueTotal is
                                    // 12, the display value is 12 formatted as currency, and value
                                    // stays 15.
                                    valueTotal = Total * birthday.OfferValue / 100;
                                    value = birthday.OfferValue;
                                    discountStringOffer = $"{AppResources.StringDiscount} {birthday.OfferValue:0.##}%";
                                    discountValueOffer = (Total * birthday.OfferValue / 100).ToString("C2");
                                    break;
                                
                                case OfferTypes.Multiplier:
                                    // Total divided by the earn ratio gives the points the basket
                                    // would earn, which are then multiplied. With Total 50, earn
                                    // ratio 2 and OfferValue 3, valueTotal and value are both 75.
                                    // For campaigns, by contrast, value keeps the multiplier
                                    // itself.
                                    valueTotal = Total / selectedTier.PointsEarnRatio * birthday.OfferValue;
                                    value = Total / selectedTier.PointsEarnRatio * birthday.OfferValue;
                                    discountStringOffer = $"{birthday.OfferValue}x {AppResources.StringPoints}";
                                    discountValueOffer = (Total / selectedTier.PointsEarnRatio * birthday.OfferValue).ToString("N0");
                                    break;

                                // Any other offer type is worth nothing in money terms and is
                                // labelled with the Free text.
                                default:
                                    valueTotal = 0;
                                    value = 0;
                                    discountStringOffer = string.Empty;
                                    discountValueOffer = AppResources.Free;
                                    break;
                            }
                
                            // Multiplier offers add points rather than reduce the price, so they
                            // are the only type created with CanRedeem false.
                            var offerBirthday = new OfferViewModel
                            {
                                CampaignId = birthday.Type.ToString(),
                                CampaignType = CampaignTypes.Birthday,
                                CanRedeem = birthday.OfferType != OfferTypes.Multiplier,
                                EventType = birthday.Type,
                                Name = birthday.Type.ToString(),
                                OfferTotal = Math.Round(valueTotal, 2),
                                OffersClassificationType = OffersClassificationType.Campaign,
                                OfferType = birthday.OfferType,
                                OfferValue = Math.Round(value, 2),
                                Type = discountStringOffer,
                                Value = discountValueOffer
                            };
                
                            Offers.Add(offerBirthday);

                            // The offer is in Offers before selection, so SelectOfferAsync can
                            // find it in the list.
                            await SelectOfferAsync(offerBirthday);
                        }
                    }
                }

                // A campaign qualifies when it is not Custom and either has no segments at all, or
                // has a Tier segment equal to the tier level or a Location segment equal to the
                // pass locality. The Any test guards the same filter that Where applies below.
                if (LocalSettings.Campaigns?.Any(c => c.Type != CampaignTypes.Custom && (!c.Segments.Any() ||
                    (c.Segments.Any(a => a.Type == CampaignSegmentTypes.Tier && a.Value == selectedTier.Level) ||
                        c.Segments.Any(b => b.Type == CampaignSegmentTypes.Location && b.Value == Pass.Locality)))) == true)
                {
                    // Sorting by Type fixes the processing order, and so the order in which
                    // campaign offers are added and selected.
                    var campaigns = LocalSettings.Campaigns.Where(c => c.Type != CampaignTypes.Custom && (!c.Segments.Any() ||
                            (c.Segments.Any(a => a.Type == CampaignSegmentTypes.Tier && a.Value == selectedTier.Level) ||
                                c.Segments.Any(b => b.Type == CampaignSegmentTypes.Location && b.Value == Pass.Locality)))).OrderBy(c => c.Type)  
                        .ToList();

                    // Real tier ratios are passed here, so Points and Multiplier campaigns are
                    // allowed for known customers.
                    await ProcessCampaigns(campaigns.ToList(), selectedTier.PointsEarnRatio, selectedTier.PointsRedemptionRatio);
                }

                // The spendable balance is accrued minus expired minus redeemed. A zero or
                // negative balance produces no redemption offer.
                if (Pass.PointsAccrued - Pass.PointsExpired - Pass.PointsRedeemed > 0)
                {
                    // This offer is flagged PointsRedemption and is not selected automatically.
                    // Its OfferTotal is not rounded: 1,000 spendable points at a ratio of 100 give
                    // 10.00.
                    Offers.Add(new OfferViewModel
                    {
                        CampaignId = string.Empty,
                        CanRedeem = true,
                        Name = AppResources.StringRedeemPoints,
                        OfferTotal = (Pass.PointsAccrued - Pass.PointsExpired - Pass.PointsRedeemed) / selectedTier.PointsRedemptionRatio,
                        OfferType = OfferTypes.Points,
                        OffersClassificationType = OffersClassificationType.Campaign,
                        OfferValue = Pass.PointsAccrued - Pass.PointsExpired - Pass.PointsRedeemed,
                        PointsRedemption = true,
                        Type = $"{Pass.PointsAccrued - Pass.PointsExpired - Pass.PointsRedeemed:N0} {AppResources.StringPoints}",
                        Value = ((Pass.PointsAccrued - Pass.PointsExpired - Pass.PointsRedeemed) / selectedTier.PointsRedemptionRatio).ToString("C2")
                    });
                }
            }
            else if (LocalSettings.Campaigns?.Any(c => c.Type != CampaignTypes.Custom && c.Anonymous) == true)
            {
                // Only campaigns flagged Anonymous are kept, and they are not sorted by type.
                var campaigns = LocalSettings.Campaigns.Where(c => c.Type != CampaignTypes.Custom && c.Anonymous).ToList();

                // Zero ratios make ProcessCampaigns skip every Points and Multiplier campaign, so
                // anonymous users only get cash, percent and other offer types.
                await ProcessCampaigns(campaigns.ToList(), 0, 0);
            }
            
            // The service items are refreshed only when the list is still empty after the offers
            // are built.
            if (!ServiceItems.Any())
            {
                UpdateServiceItems();
            }
        }
        
        /// <summary>
        /// Flips ShowOffers, the flag that controls whether the offer list is visible.
        /// </summary>
        private void ToggleOfferVisibility()
        {
            ShowOffers = !ShowOffers;
        }
        
        /// <summary>
        /// Checks each campaign's eligibility against the basket or the visit history. For each
        /// campaign that qualifies, it builds an offer, adds it and selects it. A continue anywhere
        /// in the checks drops just that campaign.
        /// </summary>
        private async Task ProcessCampaigns(List<Campaign> campaigns, decimal pointsEarnRatio, decimal pointsRedemptionRatio)
        {
            // Campaigns that have already ended are dropped, compared in UTC. The start date is
            // not checked here, though visit campaigns use it to bound the visit query.
            foreach (var campaign in campaigns.Where(c => c.End >= DateTime.UtcNow))
            {
                // Points and Multiplier campaigns need both ratios above zero. Every other offer
                // type passes this test whatever the ratios are.
                if ((campaign.OfferType != OfferTypes.Points &&
                    campaign.OfferType != OfferTypes.Multiplier) ||
                    (pointsEarnRatio > 0 && pointsRedemptionRatio > 0))
                {
                    if (campaign.Type == CampaignTypes.VisitXGetY && campaign.XValue > 1)
                    {
                        // Without a pass or when anonymous, no visits are fetched and the null
                        // result below skips the campaign. Visit campaigns with XValue above 1
                        // therefore never apply without a known customer.
                        var visits = Anonymous || Pass == null ? null : await StorageClient.GetListAsync<CustomerVisit>("AllVisitsByCustomerByPeriod", new List<string>
                        {
                            App.BusinessEntityConfiguration.Id,
                            App.Branch.BranchId,
                            Pass.CustomerId,
                            campaign.Start.GetDateString("yyyy-MM-ddTHH:mm:ss"),
                            campaign.End.GetDateString("yyyy-MM-ddTHH:mm:ss")
                        });
                        
                        if (visits == null)
                        {
                            continue;
                        }
                        
                        // The +1 counts the current visit. With XValue 5, four earlier visits in
                        // the campaign period are enough.
                        if (visits.Count() + 1 < campaign.XValue)
                        {
                            continue;
                        }
                    }
                    else if (campaign.Type == CampaignTypes.BuyXGetY)
                    {
                        // productTotalCount counts how many ProductsX entries the basket
                        // satisfies. An entry whose category is none of the four checked below
                        // passes without any test.
                        var productTotalCount = 0;
                        
                        foreach (var product in campaign.ProductsX)
                        {
                            if (product.Category == CampaignProductCategories.Product)
                            {
                                if (!_serviceItemList.Any(c => c.ProductId == product.Value || c.ProductCode == product.Value))
                                {
                                    continue;
                                }

                                // The quantity comes only from the first matching line, unlike the
                                // category checks below, which sum every matching line. The
                                // minimum needed is the larger of the entry's Quantity and XValue:
                                // Quantity 2 with XValue 3 needs 3 units.
                                if (_serviceItemList.First(c => c.ProductId == product.Value || c.ProductCode == product.Value).Quantity < Math.Max(product.Quantity, campaign.XValue))
                                {
                                    continue;
                                }
                            }
                            
                            // Class, Fineline and Department entries sum the quantity of every
                            // basket line in that group and compare it against the same minimum.
                            if (product.Category == CampaignProductCategories.Class)
                            {
                                if (!_serviceItemList.Any(c => c.ProductClass == product.Value))
                                {
                                    continue;
                                }

                                if (_serviceItemList.Where(c => c.ProductClass == product.Value)
                                        .Sum(d => d.Quantity) < Math.Max(product.Quantity, campaign.XValue))
                                {
                                    continue;
                                }
                            }
                            
                            if (product.Category == CampaignProductCategories.Fineline)
                            {
                                if (!_serviceItemList.Any(c => c.ProductFineline == product.Value))
                                {
                                    continue;
                                }
                                
                                if (_serviceItemList.Where(c => c.ProductFineline == product.Value)
                                        .Sum(d => d.Quantity) < Math.Max(product.Quantity, campaign.XValue))
                                {
                                    continue;
                                }
                            }
                            
                            if (product.Category == CampaignProductCategories.Department)
                            {
                                if (!_serviceItemList.Any(c => c.ProductDepartment == product.Value))
                                {
                                    continue;
                                }
                                
                                if (_serviceItemList.Where(c => c.ProductDepartment == product.Value)
                                        .Sum(d => d.Quantity) < Math.Max(product.Quantity, campaign.XValue))
                                {
                                    continue;
                                }
                            }
                            
                            productTotalCount++;
                        }
                        
                        // With ProductXAny set, one satisfied entry is enough. Otherwise every
                        // ProductsX entry must be satisfied.
                        if (campaign.ProductXAny && productTotalCount <= 0)
                        {
                            continue;
                        }
                        
                        if (!campaign.ProductXAny && productTotalCount < campaign.ProductsX.Count)
                        {
                            continue;
                        }

                    }
                    else if (campaign.Type == CampaignTypes.SpendXGetY && campaign.XValue > 0)
                    {
                        // Spend is the sum of the line TotalPrice values, not Total, and must
                        // reach XValue.
                        if (_serviceItemList.Sum(c => c.TotalPrice) < campaign.XValue)
                        {
                            continue;
                        }
                    }
                
                    // The switch below mirrors the one used for pass events. Points and Multiplier
                    // amounts here are computed only when their ratio is positive, and otherwise
                    // they stay zero with empty text.
                    var valueTotal = 0.0M;
                    var value = 0.0M;
                    var discountStringOffer = string.Empty;
                    var discountValueOffer = string.Empty;
                            
                    switch (campaign.OfferType)
                    {
                        case OfferTypes.Points:
                            if (pointsRedemptionRatio > 0)
                            {
                                // 500 points at a ratio of 100 give 5.00 for both valueTotal and
                                // value.
                                valueTotal = campaign.OfferValue / pointsRedemptionRatio;
                                value = campaign.OfferValue / pointsRedemptionRatio;
                                discountStringOffer = $"{campaign.OfferValue:N0} {AppResources.StringPoints}";
                                discountValueOffer = campaign.OfferValue.ToString("N0");
                            }
                            break;
                                    
                        case OfferTypes.Cash:
                            valueTotal = campaign.OfferValue;
                            value = campaign.OfferValue;
                            discountStringOffer = $"{campaign.OfferValue:C2} {AppResources.StringCash}";
                            discountValueOffer = campaign.OfferValue.ToString("C2");
                            break;
                                    
                        case OfferTypes.PercentDiscount:
                            // For Buy X Get Y campaigns with ProductsY, the percentage applies only to
                            // lines whose code or id matches a ProductsY value. With matched lines
                            // totalling 40 and OfferValue 25, the discount is 10.00.
                            if (campaign.Type == CampaignTypes.BuyXGetY && campaign.ProductsY.Any())
                            {
                                var custom = 0M;
    
                                // A line matching more than one ProductsY value is added once for
                                // each value it matches.
                                foreach (var product in campaign.ProductsY)
                                {
                                    custom += _serviceItemList.Where(s =>
                                            s.ProductCode == product.Value ||
                                            s.ProductId == product.Value)
                                        .Sum(s => s.TotalPrice);
                                }
                                    
                                valueTotal = custom * campaign.OfferValue / 100;
                                discountValueOffer = (custom * campaign.OfferValue / 100).ToString("C2");
                            }
                            else
                            {
                                // Without ProductsY, or for other campaign types, the percentage
                                // applies to the whole Total.
                                valueTotal = Total * campaign.OfferValue / 100;
                                discountValueOffer = (Total * campaign.OfferValue / 100).ToString("C2");
                            }

                            value = campaign.OfferValue;
                            discountStringOffer = $"{AppResources.StringDiscount} {campaign.OfferValue:0.##}%";
                            break;
                                    
                        case OfferTypes.Multiplier:
                            if (pointsEarnRatio > 0)
                            {
                                // Total 50, earn ratio 2 and OfferValue 3 give a valueTotal of 75,
                                // while value stays 3.
                                valueTotal = Total / pointsEarnRatio * campaign.OfferValue;
                                value = campaign.OfferValue;
                                discountStringOffer = $"{campaign.OfferValue}x {AppResources.StringPoints}";
                                discountValueOffer = (Total / pointsEarnRatio * campaign.OfferValue).ToString("N0");
                            }
                            break;

                        default:
                            valueTotal = 0;
                            value = 0;
                            discountStringOffer = string.Empty;
                            discountValueOffer = AppResources.Free;
                            break;
                    }
                
                    // Unlike event offers, campaign offers carry the campaign's own Id and Name
                    // and leave EventType unset.
                    var offer = new OfferViewModel
                    {
                        CampaignId = campaign.Id,
                        CampaignType = campaign.Type,
                        CanRedeem = campaign.OfferType != OfferTypes.Multiplier,
                        Name = campaign.Name,
                        OffersClassificationType = OffersClassificationType.Campaign,
                        OfferTotal = Math.Round(valueTotal, 2),
                        OfferType = campaign.OfferType,
                        OfferValue = Math.Round(value, 2),
                        Type = discountStringOffer,
                        Value = discountValueOffer
                    };

                    Offers.Add(offer);

                    // Each qualifying campaign offer is selected immediately after it is added, in
                    // the order the campaigns were supplied.
                    await SelectOfferAsync(offer);
                }
            }
        }
    }
}
