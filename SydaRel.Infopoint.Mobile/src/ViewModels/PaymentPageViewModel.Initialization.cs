/*
 * Prepares the checkout payment page. Initialize sets options that depend on the user and branch:
 * masking, the active invoice labels and, for salons, the service staff list fetched from the
 * server. OnNavigatedTo resets the payment fields, reads the customer pass, visit and service
 * items from the navigation parameters and decides which payment options apply. For automobile
 * customers with an ongoing AMC plan, it matches plan benefits to the checkout items.
 * OnSelectInvoiceLabel then rebuilds the working list _serviceItemList from
 * _serviceItemCheckOutList, strips tax when the label requires it, loads AMC and campaign offers
 * and recomputes totals.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
	public partial class PaymentPageViewModel : ViewModelBase
	{
		public override async void Initialize(Prism.Navigation.INavigationParameters parameters)
		{ 
			// A null user or a null masking setting counts as no masking, and admins always see
			// full details.
			Mask = !App.Admin && 
				   (LocalSettings.User?.MaskCustomerDetails ?? false) &&
				   !Anonymous;

			// India and UAE branches share one card payment description; every other country gets
			// the default one.
			CardPayDescription = App.Branch.IsBusinessCountryIndia() || App.Branch.IsBusinessCountryUAE() ? AppResources.StringIndianCardPay : AppResources.StringCardPay;
			SendInvoice = Preferences.Get("SendInvoice", false);
			VehicleMakes = AutomobileHelperMethods.PopulateMakesBasedOnBranch();

			// Only active labels are kept; if the branch has no label collection, labels stays
			// null and no label is added.
			var labels = App.Branch.InvoiceLabels?.Where(i => i.Active);

			var hasLabels = labels != null && labels.Any();
			// The flag is set only with two or more active labels, so a single label gives false.
			MultipleLabelAvailable = !hasLabels ? false : labels.Count() > 1;
            if (hasLabels)
            {
                foreach (var label in labels)
                {
                    InvoiceLabels.Add(label);
                }
                // The first active label is preselected so that OnSelectInvoiceLabel, called from
                // OnNavigatedTo, has a label to work from.
                SelectedInvoiceLabel = InvoiceLabels.FirstOrDefault();
            }

			if (App.BusinessEntityConfiguration.Category == Infopoint.Base.BusinessCategories.Salon)
			{
				ShowServiceStaffHeader = true;
				ServiceStaffs.Clear();
				// GetServiceStaffs clears ServiceStaffs itself and returns an empty list when the
				// request fails, so in that case no staff are added here.
				var staffs = await GetServiceStaffs();
				if (staffs != null)
				{
					foreach (var staff in staffs)
					{
						// Only the profile's Id and UserName are carried into the staff entry.
						ServiceStaffs.Add(new ServiceStaffViewModel(new ServiceStaff
						{
							Id = staff.Id,
							Name = staff.UserName
						}, false));
					}
				}
			}

			_isVisitEdit = parameters.GetValue<bool>("IsVisitEdit");
			base.Initialize(parameters);
		}

		public override async void OnNavigatedTo(Prism.Navigation.INavigationParameters parameters)
		{
			try
			{
				_sentFromSelectCheckout = parameters.GetValue<bool>("SentFromSelectCheckout");
				// When the Terminal parameter is true, the payment state is left untouched and
				// only the terminal, cash drawer and offer steps below run.
				if (!parameters.GetValue<bool>("Terminal"))
				{
					UserDialogs.Instance.ShowLoading();

					// Fees count as paid by the customer only if a card fee method exists and says
					// so; with no card method this is false.
					FeesIncluded = App.BusinessEntityConfiguration.FeeMethods.FirstOrDefault(c => c.PaymentMethod == Infopoint.Base.PaymentMethodTypes.Card)?.PaidByCustomer ?? false;

					TipAmount = "0.00";
					NameOnCard = string.Empty;
					CardLast4 = string.Empty;
					PaymentReceivedBy = string.Empty;
					TaxIncluded = true;
					Pct0 = true;
					ShowTip = false;
					ShowComp = false;
					ProcessingPayNow = false;
					PayNowReceived = false;
					Pass = parameters.GetValue<CustomerViewModel>("Pass");
					_visit = parameters.GetValue<CustomerVisit>("Visit");
					// Automobile visits supply their own vehicle details; in every other case the
					// details come from the navigation parameter.
					_vehicleDetails = _visit is object && _visit.VisitType == Infopoint.Base.VisitType.Automobile ? _visit.VehicleDetails : parameters.GetValue<VehicleDetails>("VehicleDetails");
					// True only for automobile businesses in India or the UAE when no vehicle
					// details were found.
					IsNormalCheckoutAndAutomobile = (App.Branch.IsBusinessCountryIndia() || App.Branch.IsBusinessCountryUAE()) &&
								App.BusinessEntityConfiguration.Category == Infopoint.Base.BusinessCategories.Automobile
								&& _vehicleDetails == null;

					_isAMCPurchase = parameters.GetValue<bool>("AMCPurchase");
					_currentOngoingCustomerAMCPlan = await GetOngoingCustomerAMCPlans();

					// For a business pass, the contact details come from the visit rather than the
					// pass; otherwise the pass's own details are used, masked when Mask is set.
					// With no pass, both fields are empty.
					EmailIds = Pass is object ? Pass.IsBusiness ? _visit.CustomerEmailId : Mask ? Infopoint.Base.Core.MaskHelper.MaskEmailId(Pass.EmailId) : Pass.EmailId : string.Empty;
					MobileNumbers = Pass is object ? Pass.IsBusiness ? _visit.CustomerMobileNumber : Mask ? Infopoint.Base.Core.MaskHelper.MaskMobileNumber(Pass.MobileNumber) : Pass.MobileNumber : string.Empty;
					Anonymous = Pass is null || Pass.IsBusiness;
					CanTerminalPay = App.Branch.IsBusinessCountryUSA();
					// Pay later needs an enabled card fee method and a branch whose Country is
					// "US".
					CanPayLater = App.BusinessEntityConfiguration.FeeMethods.Any(c => c.PaymentMethod == Infopoint.Base.PaymentMethodTypes.Card && !c.Disabled) && App.Branch.Country == "US";
					CanPayNow = !Anonymous && App.Branch.PaymentsEnabled;
					// Auto pay starts switched on whenever it is available.
					CanAutoPay = AutoPay = Pass is object && Pass.AutoPayEnabled && App.Branch.IsBusinessCountryUSA();

					_serviceItemCheckOutList = parameters.GetValue<List<ServiceItem>>("ServiceItems");
					// _serviceItemList is the working copy of the checkout items; the parameter
					// list stays the source for later rebuilds.
					_serviceItemList.Clear();

					foreach (var sI in _serviceItemCheckOutList)
						_serviceItemList.Add(sI);

					// A reservation payment counts as already paid only if the pass was reserved
					// at this branch, has not checked out and has a visit id; otherwise Paid is
					// zero.
					Paid = Pass is object && Pass.ReservationBranch == App.Branch.BranchId && Pass.CheckOut == default && !string.IsNullOrWhiteSpace(Pass.VisitId) ? Pass.ReservationPayment : decimal.Zero;

					// AMC benefits are matched only for a known, non-anonymous automobile customer
					// with vehicle details, at least one item and an ongoing plan, and not during
					// an AMC purchase.
					if (App.BusinessEntityConfiguration.Category == Infopoint.Base.BusinessCategories.Automobile && Pass is object && !Anonymous
						&& _vehicleDetails is object && !_isAMCPurchase && _serviceItemCheckOutList.Any()
						&& (_currentOngoingCustomerAMCPlan is object))
						await GetApplicableServiceItemsForeachBenefits();

					// Runs after the items and benefit matches are in place, because it rebuilds
					// from _serviceItemCheckOutList and reads _applicableServiceItems.
					OnSelectInvoiceLabel();
					// A new booking reference is made on every non-terminal navigation.
					_bookingRef = Guid.NewGuid().ToString();
				}

				// The terminal connection is attempted for US branches on every navigation,
				// including terminal returns.
				if (App.Branch.IsBusinessCountryUSA())
				{
					await ConnectPaymentTerminal();
				}
				
				CashDrawerInstalled = Preferences.Get("CashDrawerInstalled", false);
				if (CashDrawerInstalled)
				{
					ConnectCashDrawer();
				}

				ShowOffers = true;
				
				UserDialogs.Instance.HideLoading();
			}
			catch (Exception ex)
			{
				UserDialogs.Instance.HideLoading();
				// The navigation parameter names are attached to the crash report to reproduce the
				// failing checkout.
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Parameters", string.Join(",", parameters.Keys) } });
				// With internet access the error is reported and its message shown; without it,
				// the user gets the offline alert instead.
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

			// Reached on both the success and the error path.
			base.OnNavigatedTo(parameters);
		}

		private async Task<List<UserProfile>> GetServiceStaffs()
		{
			ServiceStaffs?.Clear();
			var serviceStaffs = new List<UserProfile>();

			try
			{
				// Requests only users flagged as service staff, authorised with the device token.
				var response = await ServiceClient.PostAsync<GetUserRequest, GetUserResponse>(Infopoint.Base.MethodOperations.Account,
					nameof(HttpMethod.Post), "{0}/Account/GetUsers", new GetUserRequest { ServiceStaff = true }, LocalSettings.DeviceInfo.Token);

				// A null response leaves the empty list in place; Initialize also skips a null
				// UserProfiles.
				if (response is object)
				{
					serviceStaffs = response.UserProfiles;
				}
			}
			catch (Exception ex)
			{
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

			return serviceStaffs;
		}

		private async Task GetApplicableServiceItemsForeachBenefits()
		{
			// No plan, or a plan without benefits, leaves _applicableServiceItems unchanged.
			if (_currentOngoingCustomerAMCPlan is null || !_currentOngoingCustomerAMCPlan.Benefits.Any())
				return;

			// A benefit qualifies when its value is positive (a Free one is stored with none), it is
			// active and any visit limit is not yet reached; a limit of 3 with 3 visits used excludes it.
			var benefitsFiltered = _currentOngoingCustomerAMCPlan.Benefits.Where(b => (b.BenefitValue > 0 || b.BenefitType == AMCBenefitType.Free) && b.IsActive && (!b.VisitLimit.HasValue || b.CurrentVisitForBenefit < b.VisitLimit.Value));

			if (benefitsFiltered is not null && benefitsFiltered.Any())
			{
				foreach (var benefit in benefitsFiltered)
				{
					// Price benefits are recorded even when no item matches; other types are
					// recorded only when at least one item matches.
					if (benefit.BenefitType == AMCBenefitType.Price)
					{
						_applicableServiceItems.Add(new BenefitApplicableServiceItems
						{
							BenefitId = benefit.BenefitId,
							ApplicableItems = await GetApplicableServiceItems(benefit.BenefitType, benefit.ApplicableBenefitClassificationType,
								benefit.BenefitApplicableFor, benefit.Items)
						});
					}
					else
					{
						var applicableServiceItemForBenefit = await GetApplicableServiceItems(benefit.BenefitType, benefit.ApplicableBenefitClassificationType,
							benefit.BenefitApplicableFor, benefit.Items);
						if (applicableServiceItemForBenefit is not null && applicableServiceItemForBenefit.Any())
							_applicableServiceItems.Add(new BenefitApplicableServiceItems
							{
								BenefitId = benefit.BenefitId,
								ApplicableItems = applicableServiceItemForBenefit
							});
					}
				}
			}
		}

		private void OnSelectInvoiceLabel()
		{
			// Without a selected label, neither the item rebuild nor the offers and totals run.
			if (SelectedInvoiceLabel is object)
			{
				ChangeValuesOnInvoiceLabelChange();
				GetOffersFromCampaignsAndAMC();
			}
		}

		private void ChangeValuesOnInvoiceLabelChange()
		{
			UserDialogs.Instance.ShowLoading();
			Offers.Clear();
			// The working list is always rebuilt from the checkout list, so switching labels back
			// and forth starts from the original taxed items each time.
			_serviceItemList.Clear();

			foreach (var sI in _serviceItemCheckOutList)
				_serviceItemList.Add(sI);

			if(SelectedInvoiceLabel is not null && !SelectedInvoiceLabel.TaxIncluded)
			{
				// An item counts as taxed if either its tax percent or its tax amount is positive.
				var taxedItems = _serviceItemList.Where(c => c.TaxPercent > 0 || c.TaxAmount > 0).ToList();
				var taxChangedItems = new List<ServiceItem>();
				foreach (var item in taxedItems)
				{
					// The copy has zero tax and TotalPrice = Quantity × Price, so 2 × 150.00 gives
					// 300.00. Properties not listed here keep their default values in the copy.
					taxChangedItems.Add(new ServiceItem
					{
						Cess = item.Cess,
						Cost = item.Cost,
						TaxAmount = decimal.Zero,
						TaxPercent = decimal.Zero,
						TotalPrice = item.Quantity * item.Price,
						Price = item.Price,
						RetailPrice = item.RetailPrice,
						ProductClass = item.ProductClass,
						Sequence = item.Sequence,
						IsAnonymous = item.IsAnonymous,
						Service = item.Service,
						ServiceTime = item.ServiceTime,
						Discounts = item.Discounts,
						Material = item.Material,
						Labour = item.Labour,
						MeasuringUnit = item.MeasuringUnit,
						ProductCode = item.ProductCode,
						ProductId = item.ProductId,
						ProductDepartment = item.ProductDepartment,
						ProductFineline = item.ProductFineline,
						Description = item.Description,
						Quantity = item.Quantity,
						ProductHSN = item.ProductHSN,
						RefundCost = item.RefundCost,
						RefundDiscountTotal = item.RefundDiscountTotal,
						RefundPrice  = item.RefundPrice,
						RefundQuantity = item.RefundQuantity,
						RefundTotal = item.RefundTotal,
						DiscountTotal = item.DiscountTotal,
					});
				}

				// Index i pairs each copy with its source, because both lists were filled in the
				// same order.
				for (var i = 0; i < taxChangedItems.Count; i++)
                {
					// Removes only the taxed line the copy was made from, so other lines of the
					// same product are kept.
					_serviceItemList.Remove(taxedItems[i]);
					_serviceItemList.Add(taxChangedItems[i]);
				}
			}

			UserDialogs.Instance.HideLoading();
		}

		private async void GetOffersFromCampaignsAndAMC()
		{
			// Both offer sources are loaded at the same time, and totals wait until both have
			// finished.
			await Task.WhenAll(new Func<Task>[]{
					async () => { await PopulateOffersFromAMCBenefits(); },
					async () => { await InitAvailableDiscounts(); }
					}.Select(task => task()));

			// Totals and item updates are skipped when there are no items.
			if (_serviceItemList?.Any() ?? false)
			{
				SetTotals();
				UpdateServiceItems();
			}
		}

		private async Task PopulateOffersFromAMCBenefits()
		{
			if (_applicableServiceItems.Any() && _currentOngoingCustomerAMCPlan is object)
			{
				foreach (var applicableServiceItem in _applicableServiceItems)
				{
					var benefit = _currentOngoingCustomerAMCPlan.Benefits.FirstOrDefault(b => b.BenefitId == applicableServiceItem.BenefitId);
					if (benefit is object)
					{
						// CampaignId holds the plan id. OfferValue is 1 for Price and Free
						// benefits and the benefit value for the other types.
						var offer = new OfferViewModel
						{
							CampaignId = _currentOngoingCustomerAMCPlan.Id,
							Name = $"{_currentOngoingCustomerAMCPlan.PlanName} - {benefit.Description}",
							BenefitId = benefit.BenefitId,
							ServiceItemType = benefit.BenefitApplicableFor,
							AMCBenefitType = benefit.BenefitType,
							OfferValue = benefit.BenefitType == AMCBenefitType.Price || benefit.BenefitType == AMCBenefitType.Free ? decimal.One : benefit.BenefitValue,
							ClassificationType = benefit.ApplicableBenefitClassificationType,
							AMCItems = benefit.Items,
							CanRedeem = true,
							OffersClassificationType = OffersClassificationType.AMC
						};

						// Free benefits and any other type leave the offer's Type unset.
						switch (benefit.BenefitType)
						{
							case AMCBenefitType.FlatDiscount:
								offer.Type = $"{AppResources.StringCashback} {benefit.BenefitValue:C2}";
								break;
							case AMCBenefitType.Price:
								offer.Type = AppResources.Free;
								break;
							case AMCBenefitType.DiscountPercentage:
								offer.Type = $"{AppResources.StringDiscount} {benefit.BenefitValue}%";
								break;
							default:
								break;
						}

						Offers.Add(offer);
						// Each AMC offer is selected as soon as it is added, one after another in
						// benefit order.
						await SelectOfferAsync(offer);
					}
				}
			}

		}
	}
}
