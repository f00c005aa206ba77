/*
 * Books checkout payments for cash, UPI, net banking and card, and drives the screens around that
 * booking. ProcessIndianPayments works out the payment method from the selection flags and sums
 * selected AMC plan discounts into redemptions. It then posts everything to Payment/Book and
 * copies the returned visit, business entity, branch, reservations, stats and check-ins into
 * app-wide state. UpiConfirm and CardConfirm trigger it, and DisplayUpiQRCode shows a UPI pay QR
 * code first. After booking, either receipt options appear or a pay-now wait begins; OK or
 * CloseReceiptOptions finish the flow. Cancel can void an unpaid visit on the server.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode;
using ZXing.QrCode.Internal;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public partial class PaymentPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared booking step for the UPI and card confirm handlers; on success it resets every
        /// payment selection flag, and on a null response it leaves state and flags untouched.
        /// </summary>
        private async Task ProcessIndianPayments()
        {
            // Re-entry guard: a second tap while a booking is in flight returns here, and the flag
            // is cleared only in the finally block, so a thrown request cannot leave it stuck on.
            if (_processingIndianPayments)
            {
                return;
            }

            try
            {
                _processingIndianPayments = true;
                UserDialogs.Instance.ShowLoading();

                // For an existing visit in India or the UAE, the visit is updated with the applied
                // offer before the booking is posted.
                if (_visit != null)
                {
                    if (App.Branch.IsBusinessCountryIndia() || App.Branch.IsBusinessCountryUAE())
                    {
                        if (_visit.VisitType == VisitType.ExistingVisit)
                        {
                            await UpdateVisitOnOfferApplied();
                        }
                    }
                }

                // Later checks overwrite earlier ones, so if several flags are set the last one
                // wins in the order Cash, Upi, NetBanking, Card. Card only wins in India or the
                // UAE; elsewhere the method stays whatever the earlier flags chose, or Cash.
                var paymentMethodType = PaymentMethodTypes.Cash;

                if (Cash)
                {
                    paymentMethodType = PaymentMethodTypes.Cash;
                }

                if (Upi)
                {
                    paymentMethodType = PaymentMethodTypes.Upi;
                }
                if (NetBanking)
                {
                    paymentMethodType = PaymentMethodTypes.NetBanking;
                }
                if (CardPay)
                {
                    if(App.Branch.IsBusinessCountryIndia() || App.Branch.IsBusinessCountryUAE())
                        paymentMethodType = PaymentMethodTypes.Card;
                }
                // Calculating Offers Discount 
                var rewardOffers = new List<RedemptionDictionary>();

                // Builds one redemption per selected AMC offer, matched on both CampaignId and
                // BenefitId. Example: two items carry matching discounts of 100 and 50, so
                // DiscountPrice is 150 and TotalPrice is the sum of those two items' TotalPrice.
                // Offers whose summed discount is zero are left out.
                foreach (var amcOffer in Offers.Where(c => c.OffersClassificationType == OffersClassificationType.AMC && c.Selected))
                {
                    var spendDiscount = _serviceItemList.Where(c => c.Discounts.Any(d => d.OffersClassificationType == OffersClassificationType.AMC))
                        .SelectMany(s => s.Discounts).Where(d => d.CampaignId == amcOffer.CampaignId && d.BenefitId == amcOffer.BenefitId && d.OffersClassificationType == OffersClassificationType.AMC).Sum(d => d.DiscountTotal);
                    if (spendDiscount > 0)
                    {
                        rewardOffers.Add(new RedemptionDictionary()
                        {
                            BenefitId = amcOffer.BenefitId,
                            Redemption = new Redemption()
                            {
                                RedemptionDT = DateTime.Now,
                                TotalPrice = _serviceItemList.Where(c => c.Discounts.Any(d => d.OffersClassificationType == OffersClassificationType.AMC && d.CampaignId == amcOffer.CampaignId && d.BenefitId == amcOffer.BenefitId)).Sum(c => c.TotalPrice),
                                DiscountPrice = spendDiscount
                            }
                        });
                    }
                }

                // CardPay is sent true only in the USA and IndianCard only in India, while
                // PaymentMethod carries Card for India and the UAE. Paid is true for Cash, Upi or
                // CardPay but not for NetBanking. ConfirmationMessageId joins business id, branch
                // id and stored terminal id only when the sidecar is shown. PlanStartDT comes from
                // Utils.GetStartDate when the plan is activated now.
                var bookResponse = await ServiceClient.PostAsync<BookPaymentRequest, BookPaymentResponse>(
                    MethodOperations.Payment,
                    "Post",
                    "{0}/Payment/Book",
                    new BookPaymentRequest
                    {
                        AutoPay = AutoPay,
                        CardPay = CardPay && App.Branch.IsBusinessCountryUSA(),
                        BookingRef = _bookingRef,
                        BusinessId = App.BusinessEntityConfiguration.Id,
                        Comments = Comments,
                        PaymentReceivedBy = PaymentReceivedBy,
                        Comps = _orderComps.ToList(),
                        ConfirmationMessageId = ShowSidecar ? App.BusinessEntityConfiguration.Id + App.Branch.BranchId + Preferences.Get("TerminalId", string.Empty) : string.Empty,
                        CustomerId = Pass?.CustomerId,
                        IncludeFees = FeesIncluded,
                        Offers = GetCampaignOffers(),
                        Paid = Cash || Upi || CardPay,
                        PassId = Pass?.Id,
                        PaymentMethod = paymentMethodType,
                        PayNow = PayNow,
                        PointsRedemption = GetPointsToRedeem(),
                        ServiceItems = _serviceItemList.ToList(),
                        TaxFree = !TaxIncluded,
                        Tip = Tip,
                        Upi = Upi,
                        NetBanking = NetBanking,
                        IndianCard = (CardPay && App.Branch.IsBusinessCountryIndia()),
                        NameOnCard = NameOnCard,
                        CardLast4 = CardLast4,
                        VisitId = _visit?.Id ?? string.Empty,
                        ShippingFromAddress = ShippingFromAddress,
                        ShippingToAddress = ShippingToAddress,
                        ReverseChargeAppilicable = ReverseChargeAppilicable,
                        InvoiceLabelDescription = SelectedInvoiceLabel?.Description,
                        BranchId = App.Branch.BranchId,
                        IsTaxIncluded = SelectedInvoiceLabel != null && SelectedInvoiceLabel.TaxIncluded,
                        ActivatePlanNow = _activateNow,
                        PlanStartDT = _activateNow ? Utils.GetStartDate() : _planStartDT,
                        VehicleDetails = _vehicleDetails,
                        ConflictingPlansFound = _conflictingPlansFound,
                        SelectedPlanId = Offers.FirstOrDefault(c => c.OffersClassificationType == OffersClassificationType.AMC && c.Selected)?.CampaignId,
                        Redemptions = rewardOffers,
                        UpdateVisit = _isVisitEdit
                    },
                    LocalSettings.DeviceInfo.Token);

                if (bookResponse != null)
                {
                    // The returned visit replaces the local one, so a later Cancel or
                    // CloseReceiptOptions works on the booked visit.
                    _visit = bookResponse.Visit;
                    App.BusinessEntityConfiguration = bookResponse.BusinessEntity;
                    // The branch is looked up again by its id in the refreshed business entity so
                    // App.Branch points at the new data rather than the old object.
                    App.Branch = App.BusinessEntityConfiguration.GetBranch(App.Branch.BranchId);

                    if (bookResponse.Reservations != null)
                    {
                        LocalSettings.Reservations = bookResponse.Reservations.ToList();
                    }

                    if (bookResponse.Stats != null)
                    {
                        LocalSettings.Stats = bookResponse.Stats ?? new BranchStats();
                    }

                    // A non-null check-in list replaces the local cache wholesale, so an empty
                    // list empties it; TryAdd keeps the first pass when ids repeat.
                    if (bookResponse.CheckIns != null)
                    {
                        LocalSettings.CheckIns.Clear();

                        if (bookResponse.CheckIns?.Any() == true)
                        {
                            foreach (var pass in bookResponse.CheckIns)
                            {
                                LocalSettings.CheckIns.TryAdd(pass.Id, pass);
                            }
                        }
                    }

                    // Replacing Pass with a fresh view model lets the receipt step use the
                    // customer data the server just returned.
                    if (bookResponse.Pass != null)
                    {
                        Pass = new CustomerViewModel(bookResponse.Pass, false);
                    }

                    // Without pay-now the flow goes straight to receipt options and hides the UPI
                    // screens. With pay-now it shows a QR code and waits, with PayNowReceived
                    // false until the payment is seen.
                    if (!PayNow)
                    {
                        ShowReceiptOptions = true;
                        ProcessingUpi = ShowUpiQRCode = false;
                    }
                    else
                    {
                        SetQRCode1();
                        PayNowText = string.Format(AppMessages.ReceivingPayNow, PaymentAmount.ToString("C2"));
                        PayNowReceived = false;
                        ProcessingPayNow = true;
                    }

                    // Clearing every selection flag keeps the next booking from reusing this one's
                    // method choices.
                    PayLater = PayNow = AutoPay = Cash = PayTerminal = CardPay = Upi = NetBanking = false;
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                // The catch shows the error text and reports it to App Center only when the device
                // is online. Offline, it shows a fixed no-internet alert instead, since the
                // exception is then most likely a connectivity failure.
                UserDialogs.Instance.HideLoading();

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                _processingIndianPayments = false;
            }
        }
        /// <summary>
        /// Toggles the UPI QR view; the pay URI is rebuilt only when going from hidden to shown, so
        /// the amount is current each time it opens.
        /// </summary>
        private void DisplayUpiQRCode()
        {
            ShowKeypad = PayTerminal = false;
            
            if (!ShowUpiQRCode)
            {
                // The amount uses the 0.## format, so 1234.5 goes into the URI as 1234.5 and 100
                // as 100, with at most two decimals and no currency sign.
                var payToString = string.Format("upi://pay?pa={0}&pn={1}&cu=INR&am={2:0.##}",
                    App.Branch.UPI.UPIId,
                    App.Branch.UPI.UPIPayeeName,
                    PaymentAmount);

                // The view is created once and then reused, with only its value updated, so later
                // toggles do not replace the bound view.
                if (UpiQRCode == null)
                {

                    UpiQRCode = new ZXingBarcodeImageView
                    {
                        BarcodeFormat = BarcodeFormat.QR_CODE,
                        BarcodeOptions = new QrCodeEncodingOptions
                        {
                            Height = 250,
                            Width = 250
                        },
                        BarcodeValue = payToString,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                    };
                }
                else
                {
                    UpiQRCode.BarcodeValue = payToString;
                }

                // The QR image is encoded at 250 pixels but the view requests 450 units, so it is
                // scaled up on screen.
                UpiQRCode.WidthRequest = 450;
                UpiQRCode.HeightRequest = 450;
            }

            ShowUpiQRCode = !ShowUpiQRCode;
            // The caption is set on every toggle, including when hiding, so it always reflects the
            // current PaymentAmount and payee.
            UpiPaymentCaption = $"Paying {PaymentAmount:C2} to '{App.Branch.UPI.UPIPayeeName}'";
        }
        /// <summary>
        /// Backs out of UPI locally with no server call, clearing the selection and QR display.
        /// </summary>
        private void UpiCancel()
        {
            ProcessingUpi = Upi = ShowUpiQRCode = false;
        }
        /// <summary>
        /// Runs the booking after the customer confirms a UPI payment. Being async void, any
        /// exception must be caught here because no caller can observe it.
        /// </summary>
        private async void UpiConfirm()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                await ProcessIndianPayments();
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
        }
        /// <summary>
        /// Leaves card entry and returns to the payment type list without booking anything.
        /// </summary>
        private void CardCancel()
        {
            CardPay = false;
            IndianCard = false;
            ShowPaymentTypes = true;
        }
        /// <summary>
        /// Books a card payment only when the card details are complete; otherwise it shows a
        /// mandatory-fields alert and nothing is sent.
        /// </summary>
        private async void CardConfirm()
        {
            if (IsDetailsFilled)
            {
                try
                {
                    // CardPay must be true before the booking so the method picks Card and the
                    // request's card flags are computed from it.
                    CardPay = true;
                    IndianCard = false;
                    UserDialogs.Instance.ShowLoading();
                    await ProcessIndianPayments();
                    UserDialogs.Instance.HideLoading();
                }
                catch (Exception ex)
                {
                    UserDialogs.Instance.HideLoading();
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        Crashes.TrackError(ex);
                        await UserDialogs.Instance.AlertAsync(ex.Message);
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                    }
                }
            }
            else
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.AllFieldsAreMandatory, AppResources.StringClose);
            }
        }
        /// <summary>
        /// Ends the pay-now wait; receipt options open only if the payment was marked received.
        /// CanNavigate is dropped and restored around the changes.
        /// </summary>
        private void OK()
        {
            CanNavigate = false;
            ProcessingPayNow = false;
            ShowReceiptOptions = PayNowReceived;
            HideButtons = false;
            CanNavigate = true;
        }
        /// <summary>
        /// Server cancellation needs a visit with nothing paid and the user's confirmation, and
        /// Retail businesses skip the server call. Local item lists are cleared and popups closed
        /// whether or not anything was cancelled.
        /// </summary>
        private async void Cancel()
        {
            try
            {
                CanNavigate = false;
                // Checking _visit for null first keeps the PaidAmount read from failing when no
                // visit was booked.
                bool canCancel = _visit != null && _visit.PaidAmount == 0;

                if (canCancel)
                {
                    canCancel = await UserDialogs.Instance.ConfirmAsync(AppMessages.CancelCheckOut, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo);
                }

                if (canCancel)
                {
                    UserDialogs.Instance.ShowLoading();

                    if (App.BusinessEntityConfiguration.Category != BusinessCategories.Retail)
                    {
                        var cancelVisitResponse = await ServiceClient.PostAsync<BookPaymentRequest, string>(
                            MethodOperations.Payment,
                            "Post",
                            "{0}/Payment/Cancel",
                            new BookPaymentRequest
                            {
                                BusinessId = App.BusinessEntityConfiguration.Id,
                                VisitId = _visit.Id
                            },
                            LocalSettings.DeviceInfo.Token);

                        UserDialogs.Instance.HideLoading();

                        // A non-empty response string is treated as a message for the user and
                        // shown as information.
                        if (!string.IsNullOrWhiteSpace(cancelVisitResponse))
                        {
                            await UserDialogs.Instance.AlertAsync(cancelVisitResponse, AppResources.StringInfo, AppResources.StringOK);
                        }
                    }
                    UserDialogs.Instance.HideLoading();
                }
                _serviceItemCheckOutList?.Clear();
                _serviceItemList?.Clear();

                await NavigationService.ClearPopupStackAsync();
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                // Navigation is re-enabled in finally so a failed cancel cannot leave the page
                // locked.
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Check if vehicle details are valid or not. The details are valid in the 3 following cases
        /// 1. The user is not on normal checkout or the auto mode is not selected
        /// 2. All 3 fields are empty
        /// 3. All 3 fields are filled
        /// </summary>
        private async Task<bool> IsVehicleDetailsValid()
        {
            // Example: number and model filled but make empty is neither all-empty nor all-filled,
            // so the checks below run.
            if (!IsNormalCheckoutAndAutomobile
                || (string.IsNullOrWhiteSpace(VehicleNumber) && string.IsNullOrWhiteSpace(VehicleModel) && string.IsNullOrWhiteSpace(VehicleMake))
                || (!string.IsNullOrWhiteSpace(VehicleNumber) && !string.IsNullOrWhiteSpace(VehicleModel) && !string.IsNullOrWhiteSpace(VehicleMake)))
            {
                return true;
            }


            string mssg = string.Empty;

            // Fields are checked in the order Number, Make, Model and only the first missing one
            // is reported, then false is returned.
            if (string.IsNullOrWhiteSpace(VehicleNumber))
            {
                mssg = string.Format(AppMessages.AlertPleaseEnterVehicleDetails, "Vehicle Number");
                await UserDialogs.Instance.AlertAsync(mssg, AppResources.StringInfo, AppResources.StringOK);
                return false;
            }

            if (string.IsNullOrWhiteSpace(VehicleMake))
            {
                mssg = string.Format(AppMessages.AlertPleaseEnterVehicleDetails, "Vehicle Make");
                await UserDialogs.Instance.AlertAsync(mssg, AppResources.StringInfo, AppResources.StringOK);
                return false;
            }

            if (string.IsNullOrWhiteSpace(VehicleModel))
            {
                mssg = string.Format(AppMessages.AlertPleaseEnterVehicleDetails, "Vehicle Model");
                await UserDialogs.Instance.AlertAsync(mssg, AppResources.StringInfo, AppResources.StringOK);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Finishes checkout from the receipt screen. Each failed check hides the loader and
        /// restores CanNavigate before returning, so the user can correct input and try again.
        /// </summary>
        private async void CloseReceiptOptions()
        {
            CanNavigate = false;

            UserDialogs.Instance.ShowLoading();

            // Mask picks the pass's stored mobile number instead of the typed numbers, as it does
            // for the SMS step below.
            if (!await IsMobileNumberValid(Mask ? Pass?.MobileNumber : MobileNumbers, true))
            {
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
                return;
            }

            // For a known customer on an automobile checkout, the vehicle must validate and then
            // save to the pass; a failed save stops the checkout here.
            if (!Anonymous && Pass != null && IsNormalCheckoutAndAutomobile)
            {
                if (!await IsVehicleDetailsValid())
                {
                    UserDialogs.Instance.HideLoading();
                    CanNavigate = true;
                    return;
                }

                var isVehicleSavedSuccess = await SaveVehicleToCustomerPass();
                if (!isVehicleSavedSuccess)
                {
                    UserDialogs.Instance.HideLoading();
                    CanNavigate = true;
                    return;
                }
            }
            // Anonymous walk in checkout
            if (Anonymous)
            {
                if (!await IsVehicleDetailsValid())
                {
                    UserDialogs.Instance.HideLoading();
                    CanNavigate = true;
                    return;
                }

                // An anonymous customer is saved only when an email is given, or when a mobile
                // number is given in India or the UAE.
                if (!string.IsNullOrWhiteSpace(EmailIds) || ((App.Branch.IsBusinessCountryIndia() || App.Branch.IsBusinessCountryUAE()) && !string.IsNullOrWhiteSpace(MobileNumbers)))
                {
                    await SaveCustomer();
                }
            }

            if (App.Branch.SendAutomaticMessage)
            {
                // The _smsSent and _emailSent flags stop an invoice that was already sent from
                // being sent again.
                if (!string.IsNullOrWhiteSpace(Mask ? Pass?.MobileNumber : MobileNumbers) && !_smsSent)
                {
                    await SendSMSInvoice();
                }
            }

            if (App.Branch.SendAutomaticMessage)
            {
                if (!string.IsNullOrWhiteSpace(Mask ? Pass?.EmailId : EmailIds) && !_emailSent)
                {
                    await ExecuteSendEmailCommand();
                }
            }

            // The SendInvoice choice is stored so the next checkout starts with the same setting.
            Preferences.Set("SendInvoice", SendInvoice);

            _serviceItemCheckOutList?.Clear();
            _serviceItemList?.Clear();
            UserDialogs.Instance.HideLoading();

            // The parameters tell the page below that booking finished and hand over the updated
            // pass and completed visit.
            await NavigationService.ClearPopupStackAsync(
                new NavigationParameters
                {
                    {"Booked", true},
                    {"UpdatedPass", Pass },
                    {"SentBackFromReceiptOptions", _sentFromSelectCheckout },
                    {"PaymentCompletedVisit", _visit }
                });

            CanNavigate = true;
        }

        /// <summary>
        /// Returns null unless all three vehicle fields are filled, so a partial entry yields no
        /// vehicle at all.
        /// </summary>
        private VehicleDetails FillVehicleDetails()
        {
            if (String.IsNullOrWhiteSpace(VehicleNumber) || String.IsNullOrWhiteSpace(VehicleModel) || String.IsNullOrWhiteSpace(VehicleMake))
            {
                return null;
            }

            // Insurance expiry is set to the current time.
            VehicleInsuranceDetails vehicleInsuranceDetails = new VehicleInsuranceDetails()
            {
                ExpiryDate = DateTime.Now
            };

            // The number is trimmed and upper-cased, so "  ab12cd " is stored as "AB12CD"; make
            // and model are only trimmed, and type comes from the branch.
            return new VehicleDetails()
            {
                Number = VehicleNumber?.Trim().ToUpper(),
                Make = VehicleMake?.Trim() ?? string.Empty,
                Model = VehicleModel?.Trim() ?? string.Empty,
                VehicleType = App.Branch.VehicleType,
                FuelType = FuelType,
                VehicleInsuranceDetails = vehicleInsuranceDetails
            };
        }
    }
}
