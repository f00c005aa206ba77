/*
 * Applies or withdraws an offer chosen on the payment page by editing the shared basket in
 * _serviceItemList. Campaign offers either attach discounts to matching basket lines or build free
 * lines from the local product catalogue, which the user must confirm in a dialog before they are
 * merged. _serviceItemCheckOutList decides whether a product's existing line is updated or a new
 * line is appended. AMC benefits follow the same confirm-then-merge pattern using
 * _applicableServiceItems. After a campaign change, and only when a pass is loaded, the totals of
 * multiplier and percent-discount offers are recomputed against the changed basket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Product = SydaRel.Infopoint.Base.Struct.Product;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
	public partial class PaymentPageViewModel : ViewModelBase
	{
		/// <summary>
		/// Mutates _serviceItemList and the offer view models in place and returns nothing. The
		/// loading indicator is hidden around each confirmation dialog and shown again afterwards,
		/// so callers should expect it to be visible when this returns from a dialog path.
		/// </summary>
		private async Task SelectOfferAsync(OfferViewModel offerViewModel)
		{
			// Stays true unless a free-items dialog is declined, so paths that never show a dialog
			// still toggle the selection at the end.
			var confirmed = true;

			// Only Campaign and AMC classifications are handled; any other value passes through
			// the switch with no change.
			switch (offerViewModel.OffersClassificationType)
			{
				case OffersClassificationType.Campaign:
					// Non-voucher campaigns with an id take this path; free-item vouchers take the
					// else-if branch below.
					if (!string.IsNullOrWhiteSpace(offerViewModel.CampaignId) &&
					    offerViewModel.CampaignType != CampaignTypes.Voucher)
					{
						// The campaign is looked up by id in the locally cached campaigns, and its
						// rules (ProductsX, ProductsY, XValue, OfferType) drive everything below.
						var campaign = LocalSettings.Campaigns.Find(c => c.Id == offerViewModel.CampaignId);

						// Only Operational, Buy X Get Y and Combo campaigns with a percent or Free
						// offer change the basket here. Other campaign types go straight to the
						// selection toggle and offer recalculation.
						if ((campaign.Type == CampaignTypes.Operational || campaign.Type == CampaignTypes.BuyXGetY ||
						     campaign.Type == CampaignTypes.Combo) && (campaign.OfferType == OfferTypes.PercentDiscount ||
						                                               campaign.OfferType == OfferTypes.Free))
						{
							// Collects the basket lines that qualify as the campaign's X side. A
							// line matching several X entries, for example by product and by
							// class, is added once per match, and each copy is processed by the
							// loop below.
							var sourceProducts = new List<ServiceItem>();

							foreach (var product in campaign.ProductsX)
							{
								switch (product.Category)
								{
									case CampaignProductCategories.Product:
										sourceProducts.AddRange(_serviceItemList.Where(c => c.ProductId == product.Value || c.ProductCode == product.Value));
										break;
									case CampaignProductCategories.Class:
										sourceProducts.AddRange(_serviceItemList.Where(c => c.ProductClass == product.Value));
										break;
									case CampaignProductCategories.Fineline:
										sourceProducts.AddRange(_serviceItemList.Where(c => c.ProductFineline == product.Value));
										break;
									case CampaignProductCategories.Department:
										sourceProducts.AddRange(_serviceItemList.Where(c => c.ProductDepartment == product.Value));
										break;
								}
							}

							var description = string.Empty;

							var freeItems = new List<ServiceItem>();

							// Selected is read here before SetSelection runs at the end, so true
							// means the offer is being withdrawn and false means it is being
							// applied.
							if (offerViewModel.Selected && offerViewModel.OfferType == OfferTypes.Free)
							{
								foreach (var product in campaign.ProductsY)
								{
									// Y products that came from the checkout list keep their line
									// but lose every discount on it. Lines for Y products added
									// only on this page are removed.
									if (_serviceItemCheckOutList.Any(s => s.ProductId == product.Value))
									{
										var vm = _serviceItemList.Find(c => c.ProductId == product.Value);

										vm.Discounts?.Clear();
										vm.DiscountTotal = decimal.Zero;
									}
									else if (_serviceItemList.Any(c => c.ProductId == product.Value))
									{
										_serviceItemList.RemoveAll(c => c.ProductId == product.Value);
									}
								}
							}
							else
							{
								foreach (var item in sourceProducts)
								{
									// One Y reward per XValue units of the qualifying line. For
									// example, 4 units with XValue 2 gives 2; an XValue of 0 or 1
									// counts each unit.
									var quantity = item.Quantity / (campaign.XValue > 1 ? campaign.XValue : 1);

									foreach (var product in campaign.ProductsY)
									{
										var availableItem = product != null
											? _serviceItemList.FirstOrDefault(s => s.ProductId == product.Value)
											: null;

										// A Y product already in the basket with a positive price
										// is discounted in place. Otherwise a Free campaign falls
										// to the branch that builds a new free line.
										if (availableItem != null && availableItem.TotalPrice > decimal.Zero &&
										    availableItem.Price > decimal.Zero)
										{
											// Drops this campaign's earlier discount first, so
											// re-applying it does not stack a second discount on
											// the same line.
											availableItem.Discounts.RemoveAll(d => d.CampaignId == campaign.Id);

											// Free offers yield zero here, so the add below is
											// skipped for them. A 10% offer on a 200 product with
											// quantity 2 gives Round(200 × 2 × 10 / 100, 2) =
											// 40.00.
											var totalFree = campaign.OfferType == OfferTypes.Free
												? decimal.Zero
												: Math.Round(LocalSettings.Products.FirstOrDefault(c => c.Id == product.Value)
													             .Price * quantity * (campaign.OfferType == OfferTypes.PercentDiscount
													                     ? offerViewModel.OfferValue / 100 : 1),
													2);

											if (!offerViewModel.Selected && totalFree > decimal.Zero)
											{
												availableItem.Discounts.Add(new Discount
												{
													CampaignId = campaign.Id,
													CampaignType = campaign.Type,
													Code = product.Value,
													Description = campaign.Name,
													DescriptionDetail = campaign.OfferType == OfferTypes.Free
														? $"{AppResources.Free} {product.Description}"
														: $"{product.Description} {AppResources.StringDiscount} {campaign.OfferValue:0.##}%",
													DiscountTotal = totalFree,
													OffersClassificationType = offerViewModel.OffersClassificationType,
													DiscountType = offerViewModel.OfferType,
													DiscountValue = offerViewModel.OfferValue,
													Quantity = quantity
												});
											}

											// DiscountTotal is always rebuilt from the full list,
											// so it stays equal to the sum of the line's discounts
											// after removal or addition.
											availableItem.DiscountTotal = availableItem.Discounts.Sum(c => c.DiscountTotal);

											if (string.IsNullOrWhiteSpace(description))
											{
												description = quantity == 1
													? campaign.ProductsY.Count == 1
														? product.Description
														: string.Empty
													: $"{quantity} {product.Description}";
											}
										}
										else if (campaign.OfferType == OfferTypes.Free)
										{
											var xQty = campaign.XValue > decimal.Zero ? campaign.XValue : 1;

											// Recomputes the free quantity by whole multiples of
											// XValue times OfferValue. For example, 5 units with
											// XValue 2 truncates to 2, and OfferValue 3 makes that
											// 6 free units; an OfferValue of 1 or less counts as
											// 1.
											quantity = (int) (item.Quantity / xQty) * (campaign.OfferValue > 1 ? campaign.OfferValue : 1);

											var freeItem = LocalSettings.Products.FirstOrDefault(c =>
												c.Id == product.Value || c.Code == product.Value);

											// freeItems is keyed by product id, so a Y product is
											// offered once even when several source lines or
											// passes reach it.
											if (freeItem != null && !freeItems.Any(c => c.ProductId == freeItem.Id))
											{
												// The discount equals the full charged amount, so
												// TotalPrice minus DiscountTotal nets the free line
												// to zero. For example, price 150 × 2 gives 300.00
												// on both sides.
												var chargedAmount = Math.Round(freeItem.Price * quantity, 2);

												freeItems.Add(new ServiceItem
												{
													Cost = freeItem.Cost,
													Description = freeItem.ShortDesc,
													Discounts = new List<Discount>
													{
														new Discount
														{
															CampaignId = campaign.Id,
															CampaignType = campaign.Type,
															Code = freeItem.Id,
															Description = campaign.Name,
															DescriptionDetail = $"{AppResources.Free} {product.Description}",
															DiscountTotal = chargedAmount,
															OffersClassificationType = offerViewModel.OffersClassificationType,
															DiscountType = OfferTypes.Free,
															DiscountValue = offerViewModel.OfferValue,
															Quantity = quantity
														}
													},
													DiscountTotal = chargedAmount,
													ProductHSN = freeItem.HSN,
													Price = freeItem.Price,
													ProductClass = freeItem.Class,
													ProductCode = freeItem.Code,
													ProductDepartment = freeItem.Department,
													ProductFineline = freeItem.Fineline,
													ProductId = freeItem.Id,
													Quantity = quantity,
													RetailPrice = freeItem.RetailPrice,
													Service = freeItem.Service,
													ServiceTime = freeItem.ServiceTime,
													Sequence = 0,
													TaxPercent = freeItem.TaxPercent,
													TotalPrice = chargedAmount
												});

												description = quantity == 1
													? freeItem.Description
													: $"{quantity} {freeItem.Description}";
											}
										}
									}
								}
							}

							// When a Free campaign is being applied, every Y product in the
							// catalogue is also offered as a free line. Products already collected
							// above are skipped by the freeItems check.
							if (campaign.OfferType == OfferTypes.Free && campaign.ProductsY?.Any() == true &&
							    !offerViewModel.Selected)
							{
								foreach (var product in campaign.ProductsY)
								{
									// OfferValue sets the free quantity when positive; otherwise
									// the campaign's YQuantity is used. For example, OfferValue 0
									// and YQuantity 1 gives one unit.
									var quantity = campaign.OfferValue > decimal.Zero ? campaign.OfferValue : campaign.YQuantity;

									var freeItem = LocalSettings.Products.FirstOrDefault(c =>
										c.Id == product.Value || c.Code == product.Value);

									if (freeItem != null && !freeItems.Any(c => c.ProductId == freeItem.Id))
									{
										var chargedAmount = Math.Round(freeItem.Price * quantity, 2);

										freeItems.Add(new ServiceItem
										{
											Cost = freeItem.Cost,
											Description = freeItem.ShortDesc,
											Discounts = new List<Discount>
											{
												new Discount
												{
													CampaignId = campaign.Id,
													CampaignType = campaign.Type,
													Code = freeItem.Id,
													OffersClassificationType = offerViewModel.OffersClassificationType,
													Description = campaign.Name,
													DescriptionDetail = $"{AppResources.Free} {product.Description}",
													DiscountTotal = chargedAmount,
													DiscountType = OfferTypes.Free,
													DiscountValue = offerViewModel.OfferValue,
													Quantity = quantity
												}
											},
											DiscountTotal = chargedAmount,
											ProductHSN = freeItem.HSN,
											Price = freeItem.Price,
											ProductClass = freeItem.Class,
											ProductCode = freeItem.Code,
											ProductDepartment = freeItem.Department,
											ProductFineline = freeItem.Fineline,
											ProductId = freeItem.Id,
											Quantity = quantity,
											RetailPrice = freeItem.RetailPrice,
											Service = freeItem.Service,
											ServiceTime = freeItem.ServiceTime,
											Sequence = 0,
											TaxPercent = freeItem.TaxPercent,
											TotalPrice = chargedAmount
										});

										description = quantity == 1
											? freeItem.Description
											: $"{quantity} {freeItem.Description}";
									}
								}
							}

							// The dialog appears only when new free lines were built. Discounts
							// applied in place above need no confirmation.
							if (freeItems.Any())
							{
								// Hides the loading overlay so the confirmation dialog can be seen
								// and answered.
								UserDialogs.Instance.HideLoading();

								confirmed = await UserDialogs.Instance.ConfirmAsync(AppMessages.AddFreeItems,
									AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo);

								if (confirmed)
								{
									UserDialogs.Instance.ShowLoading();

									foreach (var freeItem in freeItems)
									{
										// A product already in the checkout list has its existing
										// basket line take over the free line's discounts instead
										// of getting a duplicate line.
										if (_serviceItemCheckOutList.Any(s => s.ProductId == freeItem.ProductId))
										{
											var vm = _serviceItemList.Find(s => s.ProductId == freeItem.ProductId);

											vm.Discounts?.Clear();
											vm.Discounts = freeItem.Discounts;
											vm.DiscountTotal = vm.Discounts.Sum(d => d.DiscountTotal);

											// When the selected invoice label does not include
											// tax, free lines carry no tax percent or amount.
											if (SelectedInvoiceLabel != null && !SelectedInvoiceLabel.TaxIncluded)
											{
												vm.TaxPercent = 0;
												vm.TaxAmount = 0;
											}
										}
										else
										{
											if (SelectedInvoiceLabel != null && !SelectedInvoiceLabel.TaxIncluded)
											{
												freeItem.TaxPercent = 0;
												freeItem.TaxAmount = 0;
											}

											// Appends after the current lines, so with 3 lines in
											// the basket the new line gets sequence 4.
											freeItem.Sequence = _serviceItemList.Count + 1;
											
											_serviceItemList.Add(freeItem);
										}
									}
								}

								// Restores the loading overlay whether or not the user accepted.
								UserDialogs.Instance.ShowLoading();
							}
						}
					}
					else if (!string.IsNullOrWhiteSpace(offerViewModel.CampaignId) &&
					         offerViewModel.CampaignType == CampaignTypes.Voucher &&
					         offerViewModel.OfferType == OfferTypes.Free)
					{
						// Collects the label text shown for the voucher offer. It is filled from
						// the first discounted product or from the last free line built.
						var type = string.Empty;

						var freeItems = new List<ServiceItem>();

						foreach (var item in _serviceItemList)
						{
							// The pass event is matched by comparing the string forms of its Type
							// and the offer's EventType.
							var @event = Pass.Events.Find(e => e?.Type.ToString() == offerViewModel.EventType.ToString());

							foreach (var product in @event.ProductsY)
							{
								var availableItem =
									_serviceItemList.FirstOrDefault(c => c.ProductId == product.Value);

								if (availableItem != null)
								{
									availableItem.Discounts.RemoveAll(d =>
										d.CampaignId == offerViewModel.CampaignId);

									// The branch requires a Free offer type, so the percent factor
									// is 1 here. For example, price 120 with an event OfferValue
									// of 2 gives 240.00.
									var totalFree = Math.Round(
										LocalSettings.Products.FirstOrDefault(c => c.Id == product.Value).Price *
										@event.OfferValue * (offerViewModel.OfferType == OfferTypes.PercentDiscount
											? offerViewModel.OfferValue / 100
											: 1), 2);

									// As in the campaign path, an unselected offer means the
									// discount is being applied.
									if (!offerViewModel.Selected)
									{
										availableItem.Discounts.Add(new Discount
										{
											CampaignId = offerViewModel.EventType.ToString(),
											CampaignType = CampaignTypes.Voucher,
											Code = product.Value,
											Description = offerViewModel.EventType.ToString(),
											DescriptionDetail = product.Description,
											OffersClassificationType =
												offerViewModel.OffersClassificationType,
											DiscountTotal = totalFree,
											DiscountType = offerViewModel.OfferType,
											DiscountValue = offerViewModel.OfferValue,
											Quantity = @event.OfferValue
										});
									}

									availableItem.DiscountTotal =
										availableItem.Discounts.Sum(c => c.DiscountTotal);

									if (string.IsNullOrWhiteSpace(type))
									{
										type = $"{@event.OfferValue} {product.Description}";
									}
								}
								else
								{
									var freeItem = LocalSettings.Products.FirstOrDefault(c => c.Id == product.Value);

									// As above, each missing product becomes at most one free
									// line, with quantity taken from the event's OfferValue.
									if (freeItem != null && !freeItems.Any(c => c.ProductId == freeItem.Id))
									{
										var chargedAmount = Math.Round(freeItem.Price * @event.OfferValue, 2);

										freeItems.Add(new ServiceItem
										{
											Cost = freeItem.Cost,
											Description = freeItem.ShortDesc,
											Discounts = new List<Discount>
											{
												new Discount
												{
													CampaignId = offerViewModel.EventType.ToString(),
													CampaignType = CampaignTypes.Voucher,
													Code = freeItem.Id,
													OffersClassificationType =
														offerViewModel.OffersClassificationType,
													Description = offerViewModel.EventType.ToString(),
													DescriptionDetail = freeItem.Description,
													DiscountTotal = chargedAmount,
													DiscountType = OfferTypes.Free,
													DiscountValue = offerViewModel.OfferValue,
													Quantity = @event.OfferValue
												}
											},
											DiscountTotal = chargedAmount,
											ProductHSN = freeItem.HSN,
											Price = freeItem.Price,
											ProductClass = freeItem.Class,
											ProductCode = freeItem.Code,
											ProductDepartment = freeItem.Department,
											ProductFineline = freeItem.Fineline,
											ProductId = freeItem.Id,
											Quantity = @event.OfferValue,
											RetailPrice = freeItem.RetailPrice,
											Service = freeItem.Service,
											ServiceTime = freeItem.ServiceTime,
											Sequence = 0,
											TaxPercent = freeItem.TaxPercent,
											TotalPrice = chargedAmount
										});

										type = $"{@event.OfferValue} {freeItem.Description}";
									}
								}
							}
						}

						if (freeItems.Any())
						{
							UserDialogs.Instance.HideLoading();

							confirmed = await UserDialogs.Instance.ConfirmAsync(AppMessages.AddFreeItems,
								AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo);

							if (confirmed)
							{
								UserDialogs.Instance.ShowLoading();

								foreach (var freeItem in freeItems)
								{
									// The same merge rule as the campaign path applies: existing
									// checkout lines take the discounts, and new products are
									// appended. Tax is not zeroed on this path.
									if (_serviceItemCheckOutList.Any(s => s.ProductId == freeItem.ProductId))
									{
										var vm = _serviceItemList.Find(s => s.ProductId == freeItem.ProductId);

										vm.Discounts?.Clear();
										vm.Discounts = freeItem.Discounts;
										vm.DiscountTotal = vm.Discounts.Sum(d => d.DiscountTotal);
									}
									else
									{
										freeItem.Sequence = _serviceItemList.Count + 1;
										
										_serviceItemList.Add(freeItem);
									}
								}
							}

							UserDialogs.Instance.ShowLoading();
						}

						// Sums every voucher-type discount in the basket, so the offer's total
						// covers all voucher lines, not just the ones touched in this call.
						var change = _serviceItemList.SelectMany(c => c.Discounts).Where(
								d => d.CampaignType == CampaignTypes.Voucher)
							?.Sum(e => e.DiscountTotal) ?? 0;

						offerViewModel.OfferTotal = change;
						offerViewModel.Type = $"{AppResources.Free} {type}";
						// Formats the total as currency with two decimals in the current culture.
						offerViewModel.Value = change.ToString("C2");
					}

					// A declined dialog leaves the offer's selection as it was, although in-place
					// discount changes made above remain.
					if (confirmed)
					{
						offerViewModel.SetSelection();
					}

					// Offer totals depend on the pass's tier, so the recalculation runs only when
					// a pass is loaded.
					if (Pass != null)
					{
						// The pass's tier is the configured tier of the same level.
						var pointsConfig = App.BusinessEntityConfiguration.Tiers.FirstOrDefault(
							s => s.Level == Pass.TierLevel);

						// Recomputes the totals of the listed offers against the basket as it
						// stands after the changes above.
						foreach (var offer in Offers.Where(c =>
							c.CampaignType != CampaignTypes.BuyXGetY ||
							c.CampaignType != CampaignTypes.Voucher))
						{
							var totalBeforeTax = (decimal) 0;

							// With more than one selected percent offer, the base is the net
							// basket after line discounts. With zero or one, it is the gross sum
							// of TotalPrice.
							if (Offers.Where(c => c.Selected && c.OfferType == OfferTypes.PercentDiscount)?.Count() > 1)
							{
								totalBeforeTax = _serviceItemList.Sum(c => c.TotalPrice - c.DiscountTotal);
							}
							else
							{
								totalBeforeTax = _serviceItemList.Sum(c => c.TotalPrice);
							}

							// Points base: net basket minus the totals of other selected offers
							// that are neither points redemptions nor Buy X Get Y campaigns. The offer
							// itself is excluded by name.
							var total = _serviceItemList.Sum(c => c.TotalPrice - c.DiscountTotal)
							            - Offers.Where(c =>
									            c.Selected && !c.PointsRedemption && c.CampaignType != CampaignTypes.BuyXGetY &&
									            c.Name != offer.Name)
								            ?.Sum(c => c.OfferTotal) ?? 0;

							switch (offer.OfferType)
							{
								case OfferTypes.Multiplier:
									// Points are earned per PointsEarnRatio of the net base and
									// scaled by the multiplier. For example, a total of 1000 with
									// ratio 100 and value 2 gives 20.
									offer.OfferTotal = total / pointsConfig.PointsEarnRatio * offer.OfferValue;

									offer.Value = offer.OfferTotal.ToString("C2");

									break;
								case OfferTypes.PercentDiscount:
									// Percent vouchers use OfferValue as a flat amount. Other
									// percent offers take a share of the base, so a base of 2000
									// at 10 gives 200.
									offer.OfferTotal = offer.CampaignType == CampaignTypes.Voucher && offer.OfferType == OfferTypes.PercentDiscount
										? offer.OfferValue
										: totalBeforeTax * offer.OfferValue / 100;

									offer.Value = offer.OfferTotal.ToString("C2");
									break;
							}
						}
					}

					break;
				case OffersClassificationType.AMC:
					// Unlike the campaign path, AMC toggles the selection first, so the Selected
					// test below reads the new state.
					offerViewModel.SetSelection();

					if (offerViewModel.Selected)
					{
						// Only Free benefits with precomputed applicable items ask the user to add
						// lines. Other benefit types change nothing when selected here.
						if (offerViewModel.AMCBenefitType == AMCBenefitType.Free && _applicableServiceItems != null 
						                                                         && _applicableServiceItems.Any())
						{
							UserDialogs.Instance.HideLoading();

							confirmed = await UserDialogs.Instance.ConfirmAsync(AppMessages.AddFreeItems,
								AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo);

							if (confirmed)
							{
								UserDialogs.Instance.ShowLoading();

								// The items for this benefit are picked by BenefitId from the
								// precomputed applicable items.
								var serviceItems =
									_applicableServiceItems.FirstOrDefault(c => c.BenefitId == offerViewModel.BenefitId)
										?.ApplicableItems;

								foreach (var freeItem in serviceItems)
								{
									// The discount equals price times OfferValue at quantity 1.
									// For example, price 500 with OfferValue 1 gives a full 500.00
									// off.
									var discount = new Discount
									{
										CampaignId = offerViewModel.CampaignId,
										BenefitId = offerViewModel.BenefitId,
										BenefitType = offerViewModel.AMCBenefitType,
										Code = freeItem.ProductId,
										OffersClassificationType = offerViewModel.OffersClassificationType,
										Description = offerViewModel.Name,
										DescriptionDetail = AppResources.Free,
										DiscountTotal = Math.Round(freeItem.Price * offerViewModel.OfferValue, 2),
										DiscountValue = offerViewModel.OfferValue,
										Quantity = 1
									};

									if (_serviceItemCheckOutList.Any(s => s.ProductId == freeItem.ProductId))
									{
										var vm = _serviceItemList.Find(s => s.ProductId == freeItem.ProductId);

										// The line's other discounts are cleared before this
										// benefit's discount is added, so it replaces them rather
										// than stacking.
										vm.Discounts?.Clear();
										vm.Discounts.Add(discount);
										vm.DiscountTotal = vm.Discounts.Sum(s => s.DiscountTotal);

										if (SelectedInvoiceLabel != null && !SelectedInvoiceLabel.TaxIncluded)
										{
											vm.TaxPercent = 0;
											vm.TaxAmount = 0;
										}
									}
									else
									{
										// The applicable item object itself is added to the
										// basket, so _applicableServiceItems and _serviceItemList
										// share that instance and later edits to the line show in
										// both.
										freeItem.Discounts.Add(discount);

										if (SelectedInvoiceLabel != null && !SelectedInvoiceLabel.TaxIncluded)
										{
											freeItem.TaxPercent = 0;
											freeItem.TaxAmount = 0;
										}

										// New lines are appended after the current ones, so with 3
										// lines in the basket the added line gets sequence 4.
										freeItem.Sequence = _serviceItemList.Count + 1;
										
										_serviceItemList.Add(freeItem);
									}
								}
							}
							else
							{
								// On a decline, SetSelection is called a second time, so a
								// declined selection runs it twice in total.
								UserDialogs.Instance.ShowLoading();

								offerViewModel.SetSelection();
							}
						}
					}
					else
					{
						// Deselecting reverses the benefit only when applicable items were
						// computed.
						if (_applicableServiceItems != null && _applicableServiceItems.Any())
						{
							if (offerViewModel.AMCBenefitType == AMCBenefitType.Free)
							{
								var serviceItems =
									_applicableServiceItems.FirstOrDefault(c =>
										c.BenefitId == offerViewModel.BenefitId)
										?.ApplicableItems;

								foreach (var item in serviceItems)
								{
									// Free benefit: checkout lines keep their place but lose all
									// discounts, and lines added by the benefit are removed.
									if (_serviceItemCheckOutList.Any(s => s.ProductId == item.ProductId))
									{
										var vm = _serviceItemList.Find(s => s.ProductId == item.ProductId);

										vm.Discounts?.Clear();
										vm.DiscountTotal = decimal.Zero;
									}
									else
									{
										_serviceItemList.RemoveAll(c => c.ProductId == item.ProductId);
									}
								}
							}
							else
							{
								var serviceItems =
									_applicableServiceItems.FirstOrDefault(c =>
										c.BenefitId == offerViewModel.BenefitId)
										?.ApplicableItems;

								foreach (var item in serviceItems)
								{
									// Other benefit types remove only discounts carrying this
									// BenefitId, then rebuild the line's DiscountTotal from what
									// remains.
									var serviceItem = _serviceItemList.FirstOrDefault(c => c.ProductId == item.ProductId);

									if (serviceItem != null)
									{
										serviceItem.Discounts.RemoveAll(d =>
											d.BenefitId == offerViewModel.BenefitId);
										serviceItem.DiscountTotal = serviceItem.Discounts.Sum(d => d.DiscountTotal);
									}
								}
							}
						}
					}

					break;
			}
		}
	}
}
