/*
 * Applies a chosen offer and recomputes the discounts that depend on it, then rebuilds the visible
 * rows of service items and discounts. SelectOffer runs the steps in a fixed order: apply the
 * offer, refresh totals, recompute item-level complimentary percentages, then rebuild
 * ServiceItems, which also hides the loading dialog. The AMC helpers pick the lines a benefit
 * covers, either as new free items built from the product catalogue or as matching lines from
 * _serviceItemCheckOutList. Selected Offers are also turned into Discount records, for campaigns
 * and for points redemption.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
	public partial class PaymentPageViewModel : ViewModelBase
	{
		/// <summary>
		/// RecalculateItemComp works from the totals that SetTotals has just refreshed, and
		/// UpdateServiceItems runs last so the rows show the final amounts.
		/// </summary>
		private async void SelectOffer(OfferViewModel offerViewModel)
		{
			await SelectOfferAsync(offerViewModel);
			SetTotals();//Required to update total amounts with selected discounts
			RecalculateItemComp();
			UpdateServiceItems();
		}

		/// <summary>
		/// Each item-level complimentary discount is DiscountValue percent of what is left of the
		/// item after its other discounts. For example, TotalPrice 200 with 50 of other discounts
		/// and a value of 10 gives (200-50)*10/100 = 15.00, so the item's DiscountTotal becomes 65.
		/// </summary>
		private void RecalculateItemComp()
		{
			foreach (var serviceItem in _serviceItemList.Where(s => s.Discounts.Any(d => d.Complimentary && !d.OrderLevel && d.DiscountType == OfferTypes.Item)))
			{
				foreach (var discount in serviceItem.Discounts.Where(d => d.Complimentary && !d.OrderLevel && d.DiscountType == OfferTypes.Item))
				{
					// Zeroing this discount first keeps its stale amount out of the base. When an
					// item has several comps, each later one is based on the earlier ones' new
					// amounts.
					discount.DiscountTotal = 0;
					serviceItem.DiscountTotal = serviceItem.Discounts.Sum(d => d.DiscountTotal);
					discount.DiscountTotal = Math.Round((serviceItem.TotalPrice - serviceItem.DiscountTotal) * discount.DiscountValue / 100, 2);
					serviceItem.DiscountTotal = serviceItem.Discounts.Sum(d => d.DiscountTotal);
				}
			}
		}

		/// <summary>
		/// An ItemComp benefit yields fresh one-unit lines built from the catalogue. Other benefits
		/// filter checkout lines by item type and then by classification, and an unmatched type
		/// returns null.
		/// </summary>
		private async Task<List<ServiceItem>> GetApplicableServiceItems(AMCBenefitType benefitType, ClassificationType classificationType,
			ServiceItemType serviceItemType, List<AMCServiceItem> amcItems)
		{
			if (benefitType == AMCBenefitType.ItemComp)
			{
				return await GetAMCFreeItems(amcItems);
			}
			else
			{
				switch (serviceItemType)
				{
					case ServiceItemType.Spare:
						// Lines with a non-positive price or total never qualify.
						return GetAMCOfferApplicableServiceItemsFromCheckoutList(amcItems, _serviceItemCheckOutList.Where(s => s.TotalPrice > 0 && s.Price > 0).GetSpares()?.ToList(), classificationType);
					case ServiceItemType.Service:
						return GetAMCOfferApplicableServiceItemsFromCheckoutList(amcItems, _serviceItemCheckOutList.Where(s => s.TotalPrice > 0 && s.Price > 0).GetServices()?.ToList(), classificationType);
					case ServiceItemType.Consumable:
						return GetAMCOfferApplicableServiceItemsFromCheckoutList(amcItems, _serviceItemCheckOutList.Where(s => s.TotalPrice > 0 && s.Price > 0).GetConsumables()?.ToList(), classificationType);
					case ServiceItemType.Labour:
						return GetAMCOfferApplicableServiceItemsFromCheckoutList(amcItems, _serviceItemCheckOutList.Where(s => s.TotalPrice > 0 && s.Price > 0).GetLabours()?.ToList(), classificationType);
				}

				return null;
			}
		}

		private async Task<List<ServiceItem>> GetAMCFreeItems(List<AMCServiceItem> amcServiceItems)
		{
			var result = new List<ServiceItem>();
			// LocalSettings.Products is read only after this load has been awaited. AMC items with
			// no matching product are skipped.
			await LoadProducts(false);
			foreach (var item in amcServiceItems)
			{
				var product = LocalSettings.Products.FirstOrDefault(c => c.Id == item.ItemId);
				if (product != null)
				{
					var totalAmount = Math.Round(product.Price * 1, 2);
					// Backs tax out of the tax-inclusive price: a price of 118 at 18% gives a base
					// of 100 and a tax of 18.
					var basePrice = (totalAmount / (product.TaxPercent + 100)) * 100;
					var taxAmount = totalAmount - basePrice;

					// When the selected invoice label is not tax-included, both the tax amount and
					// the tax percent are set to zero.
					result.Add(new ServiceItem
					{
						Cost = product.Cost,
						Description = product.ShortDesc,
						ProductHSN = product.HSN,
						Price = product.Price,
						ProductClass = product.Class,
						ProductCode = product.Code,
						ProductDepartment = product.Department,
						ProductFineline = product.Fineline,
						ProductId = product.Id,
						Quantity = 1,
						RetailPrice = product.RetailPrice,
						MeasuringUnit = product.MeasuringUnit,
						Service = product.Service,
						Labour = product.Labour,
						Material = product.IsMaterial,
						ServiceTime = product.ServiceTime,
						TaxAmount = SelectedInvoiceLabel != null && !SelectedInvoiceLabel.TaxIncluded ? decimal.Zero : taxAmount,
						TaxPercent = SelectedInvoiceLabel != null && !SelectedInvoiceLabel.TaxIncluded ? decimal.Zero : product.TaxPercent,
						TotalPrice = Math.Round(product.Price * 1, 2),
						IsAnonymous = false
					});
				}
			}

			return result;
		}

		/// <summary>
		/// Returns null for a null or empty input. Class and Department match on the AMC Name, Item
		/// matches on ItemId, and All returns the input list itself. A line matching several AMC
		/// entries is added once per match, and any other classification gives an empty list.
		/// </summary>
		private List<ServiceItem> GetAMCOfferApplicableServiceItemsFromCheckoutList(List<AMCServiceItem> amcServiceItems, List<ServiceItem> serviceItems, ClassificationType classificationType)
		{
			if (serviceItems == null || !serviceItems.Any())
			{
				return null;
			}

			var result = new List<ServiceItem>();
			switch (classificationType)
			{
				case ClassificationType.Class:
					foreach (var item in amcServiceItems)
					{
						result.AddRange(serviceItems.Where(c => c.ProductClass == item.Name));
					}
					break;
				case ClassificationType.Department:
					foreach (var item in amcServiceItems)
					{
						result.AddRange(serviceItems.Where(c => c.ProductDepartment == item.Name));
					}
					break;
				case ClassificationType.Item:
					foreach (var item in amcServiceItems)
					{
						result.AddRange(serviceItems.Where(c => c.ProductId == item.ItemId));
					}
					break;
				case ClassificationType.All:
					result = serviceItems;
					break;
			}

			return result;
		}

		private void UpdateServiceItems()
		{
			// With no items, only the loading dialog is hidden and the current rows stay as they
			// are.
			if (_serviceItemList == null || !_serviceItemList.Any())
			{
				UserDialogs.Instance.HideLoading();
				return;
			}
			ServiceItems.Clear();
			foreach (var serviceItem in _serviceItemList)
			{
				var serviceItemViewModel = new ServiceItemViewModel(serviceItem.Quantity, serviceItem.Description, string.Empty, serviceItem.Price, serviceItem.TotalPrice, false, serviceItem.TaxPercent)
				{
					ProductId = serviceItem.ProductId,
					ShowServiceStaffIcon = serviceItem.Service && ShowServiceStaffHeader,
					SelectedServiceStaffs = serviceItem.ServiceItemStaffs,
					ServiceStaffIconColor = serviceItem.ServiceItemStaffs.Any() ? Color.LimeGreen : Color.RoyalBlue,
					SelectedServiceStaffName = serviceItem.ServiceItemStaffs.Any() ?
						serviceItem.ServiceItemStaffs.First().Name : string.Empty
				};

				ServiceItems.Add(serviceItemViewModel);
				// Each item's own discount rows follow it directly, shown with a negated total.
				foreach (var discount in serviceItem.Discounts.Where(c => !c.OrderLevel))
				{
					ServiceItems.Add(new ServiceItemViewModel(discount.Quantity, discount.Description, discount.DescriptionDetail, discount.DiscountValue, discount.DiscountTotal * -1, true, 0));
				}
			}

			// Order-level discounts come after all items as one row per description, with
			// quantities and totals summed across items.
			foreach (var discount in _serviceItemList.SelectMany(c => c.Discounts).Where(c => c.OrderLevel).GroupBy(d => d.Description))
			{
				ServiceItems.Add(new ServiceItemViewModel(discount.Sum(c => c.Quantity), discount.Key, discount.First().DescriptionDetail, discount.First().DiscountValue, discount.Sum(c => c.DiscountTotal) * -1, true, 0));
				// The offer is matched on the group's first CampaignId, and its Value shows the
				// summed total as currency.
				var offer = Offers.FirstOrDefault(o => o.CampaignId == discount.FirstOrDefault()?.CampaignId);
				if (offer != null)
				{
					offer.Value = discount.Sum(c => c.DiscountTotal).ToString("C2");
				}
			}
			
			UserDialogs.Instance.HideLoading();
		}

		private List<Discount> GetCampaignOffers()
		{
			// Keeps selected campaign offers that no item already holds as an item-level discount;
			// a matching order-level discount does not exclude one. Returns an empty list when
			// nothing qualifies.
			return Offers.Where(c => c.Selected && !string.IsNullOrWhiteSpace(c.CampaignId) && _serviceItemList.SelectMany(a => a.Discounts).All(d => d.OrderLevel || d.CampaignId != c.CampaignId))?.Select(d => new Discount
			{
				CampaignId = d.CampaignId,
				CampaignType = d.CampaignType,
				Description = d.Name,
				DescriptionDetail = d.Type,
				DiscountTotal = d.OfferTotal,
				DiscountType = d.OfferType,
				DiscountValue = d.OfferValue
			})?.ToList() ?? new List<Discount>();
		}

		/// <summary>
		/// Returns an empty Discount when there is no Pass or no selected points offer. Otherwise
		/// the first selected points offer is capped at the total left after the non-points
		/// discounts.
		/// </summary>
		private Discount GetPointsToRedeem()
		{
			var result = new Discount();
			if (Pass != null)
			{
				var totalMinusOffers = _serviceItemList.Sum(c => c.TotalPrice) - _serviceItemList.SelectMany(c => c.Discounts).Where(d => !d.PointsRedemption).Sum(e => e.DiscountTotal);
				var tier = App.BusinessEntityConfiguration.Tiers.FirstOrDefault(c => c.Level == Pass.TierLevel);

				result = Offers.Where(c => c.Selected && c.PointsRedemption)?.Select(d => new Discount
				{
					CampaignId = d.CampaignId,
					CampaignType = d.CampaignType,
					Description = d.Name,
					DescriptionDetail = d.Type,
					DiscountTotal = d.OfferTotal > totalMinusOffers ? totalMinusOffers : d.OfferTotal,
					DiscountType = d.OfferType,
					DiscountValue = d.OfferTotal > totalMinusOffers ? Math.Round(totalMinusOffers * (tier?.PointsRedemptionRatio ?? d.OfferValue / d.OfferTotal), 0) : d.OfferValue,
					PointsRedemption = true
				}).FirstOrDefault() ?? new Discount();
			}

			return result;
		}

		private void IncreaseComp()
		{
			CanNavigate = false;
			// Item comps step by one unit, and other comp types step by ten.
			SelectedCompValue += SelectedCompType == OfferTypes.Item ? 1 : 10;
			IsAddCompEnabled = SelectedCompValue > 0;
			CanNavigate = true;
		}

		private void DecreaseComp()
		{
			CanNavigate = false;
			// Clamped so the value never drops below zero; adding is enabled only while it is
			// positive.
			SelectedCompValue = Math.Max(SelectedCompValue - (SelectedCompType == OfferTypes.Item ? 1 : 10), 0);
			IsAddCompEnabled = SelectedCompValue > 0;
			CanNavigate = true;
		}
	}
}
