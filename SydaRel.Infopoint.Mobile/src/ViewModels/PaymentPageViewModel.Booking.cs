/*
 * Drives the payment step of the page. Choosing a mode first clears every mode flag and sets one.
 * Most modes then book through Book, which calls ProcessIndianPayments, possibly after opening a
 * cash drawer. Terminal mode instead asks the server for a payment intent and gives its secret to
 * the Stripe terminal service, whose success callback posts the booking in ProcessPayment and
 * refreshes the app's cached business, branch, reservations, stats and check-ins. A separate path
 * looks for an ongoing AMC plan that clashes with one in the cart, lets the user activate now or
 * queue the new plan, then shows address choices and payment types. Each ServiceClient call shows
 * a loader and hides it on success and on exceptions; when online the error goes to crash tracking
 * and is shown as an alert, and when offline an offline alert is shown instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Events;
using Prism.Navigation;
using RestSharp.Extensions;
using StarIoWrapper;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Stripe.Terminal.Forms;
using PaymentMethodTypes = SydaRel.Infopoint.Base.PaymentMethodTypes;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public partial class PaymentPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Handles a payment mode choice by matching fixed strings. An unmatched string leaves
        /// every mode flag false and does nothing more.
        /// </summary>
        private async void SetPaymentMode(string mode)
        {
            // Clearing all eight flags first keeps at most one mode set, because Book reads
            // AutoPay, PayNow and Cash to choose its path and ProcessPayment sends CardPay in its
            // request.
            Upi = NetBanking = CardPay = PayTerminal = PayLater = PayNow = Cash = AutoPay = false;
            switch (mode)
            {
                case "AutoPay":
                    AutoPay = true;
                    Book();
                    break;
                case "Cash":
                    // The cash keypad starts with nothing entered and the whole amount as balance,
                    // formatted as currency with two decimals; under an en-US culture, 12.5 shows
                    // as "$12.50".
                    CashKeypadValue = "0.00";
                    CashKeypadBalance = PaymentAmount.ToString("C2");
                    Cash = true;
                    Book();
                    break;
                case "Upi":
                    // UPI books nothing here: it shows the UPI QR code and marks the payment as in
                    // progress.
                    Upi = true;
                    DisplayUpiQRCode();
                    ProcessingUpi = true;
                    break;
                case "NetBanking":
                    NetBanking = true;
                    Book();
                    break;
                case "PayNow":
                    PayNow = true;
                    Book();
                    break;
                case "PayLater":
                    PayLater = true;
                    LaunchPayLater();
                    break;
                case "CardPay":
                    // In USA branches card payment is handed to LaunchCardPay, and the break
                    // inside the if leaves the switch. Elsewhere the page switches to the
                    // IndianCard view and hides the list of payment types.
                    if (App.Branch.IsBusinessCountryUSA())
                    {
                        LaunchCardPay();
                        break;
                    }

                    IndianCard = true;
                    ShowPaymentTypes = false;
                    break;
                case "Terminal":
                    {
                        // With no reader connected the user is sent to the terminals page and
                        // nothing is booked in this pass; PayTerminal stays false.
                        if (!_stripeTerminalService.IsTerminalConnected)
                        {
                            await NavigationService.NavigateAsync("PaymentTerminalsPage");
                            break;
                        }

                        PayTerminal = true;
                        try
                        {
                            UserDialogs.Instance.ShowLoading();
                            // The amount is rounded to two decimals before it is sent, so 10.456
                            // goes as 10.46. The currency code comes from the branch country.
                            var response = await ServiceClient.PostAsync<PaymentIntentRequest, PaymentIntentResponse>(
                                MethodOperations.Create,
                                "Post",
                                "{0}/Payment/GetManualPaymentIntent",
                                new PaymentIntentRequest
                                {
                                    Amount = Math.Round(PaymentAmount, 2),
                                    BusinessId = App.BusinessEntityConfiguration.Id,
                                    Country = App.Branch.Country,
                                    Currency = CountryHelper.GetCurrencySmall(App.Branch.Country)
                                }, LocalSettings.DeviceInfo.Token);

                            UserDialogs.Instance.HideLoading();

                            // A null response ends the terminal path quietly, since the loader is
                            // already hidden and no message is shown.
                            if (response == null)
                            {
                                break;
                            }

                            // The intent secret goes to the terminal service with two callbacks.
                            // Success leads through OnPaymentIntentSuccess to ProcessPayment, and
                            // failure leads to the error alert in OnPaymentIntentFailure.
                            _stripeTerminalService.RetreivePaymentIntent(response.Secret,
                                OnPaymentIntentSuccess, OnPaymentIntentFailure);

                            _stripeTerminalService.RegisterReaderMessageNotifications(OnReaderMessage);
                        }
                        catch (Exception exception)
                        {
                            UserDialogs.Instance.HideLoading();
                            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                            {
                                Crashes.TrackError(exception);
                                await UserDialogs.Instance.AlertAsync(exception.Message);
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess,
                                    AppResources.StringOffline,
                                    AppResources.StringOK);
                            }
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Adapts the terminal service's string callback so it can await ProcessPayment, which
        /// catches and reports its own exceptions.
        /// </summary>
        private async void OnPaymentIntentSuccess(string paymentMethodId)
        {
            await ProcessPayment(paymentMethodId);
        }

        /// <summary>
        /// Books a card payment collected on the terminal, using the id the terminal returns. A
        /// blank id returns at once, before any loader or message.
        /// </summary>
        private async Task ProcessPayment(string paymentMethodId)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(paymentMethodId))
                {
                    return;
                }

                UserDialogs.Instance.ShowLoading();

                // The request always has PaymentMethod Card and TerminalPay true, and TaxFree is
                // the inverse of TaxIncluded. ConfirmationMessageId is the business id, branch id
                // and stored TerminalId joined together, for example "B1" + "BR2" + "T3" gives
                // "B1BR2T3", but only when ShowSidecar is set; otherwise it is empty.
                var response = await ServiceClient.PostAsync<BookPaymentRequest, BookPaymentResponse>(
                    MethodOperations.Create,
                    "Post",
                    "{0}/Payment/Book", new BookPaymentRequest
                    {
                        BookingRef = _bookingRef,
                        BusinessId = App.BusinessEntityConfiguration.Id,
                        CardPay = CardPay,
                        Comments = Comments,
                        Comps = _orderComps.ToList(),
                        ConfirmationMessageId = ShowSidecar
                            ? App.BusinessEntityConfiguration.Id + App.Branch.BranchId + Preferences.Get("TerminalId", string.Empty)
                            : string.Empty,
                        CustomerId = Pass?.CustomerId,
                        IncludeFees = FeesIncluded,
                        Offers = GetCampaignOffers(),
                        PassId = Pass?.Id,
                        PaymentMethod = PaymentMethodTypes.Card,
                        PaymentIntentId = paymentMethodId,
                        PointsRedemption = GetPointsToRedeem(),
                        ServiceItems = _serviceItemList.ToList(),
                        TaxFree = !TaxIncluded,
                        TerminalPay = true,
                        Tip = Tip,
                        VisitId = _visit?.Id ?? string.Empty
                    }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();

                if (response == null)
                {
                    return;
                }

                // The response replaces the visit and the whole business configuration. The branch
                // is then looked up again by the old branch id, so App.Branch points into the new
                // configuration; reading BranchId before the lookup relies on App.Branch still
                // holding the previous object.
                _visit = response.Visit;
                App.BusinessEntityConfiguration = response.BusinessEntity;
                App.Branch = App.BusinessEntityConfiguration.GetBranch(App.Branch.BranchId);
                // Each cached collection is replaced only when the response carries it; a null
                // keeps the current local copy.
                if (response.Reservations != null)
                {
                    LocalSettings.Reservations = response.Reservations.ToList();
                }

                if (response.Stats != null)
                {
                    LocalSettings.Stats = response.Stats ?? new BranchStats();
                }

                if (response.CheckIns != null)
                {
                    // Check-ins are cleared and rebuilt keyed by pass id. An empty list leaves the
                    // cache empty, and TryAdd keeps only the first entry for a repeated id.
                    LocalSettings.CheckIns.Clear();

                    if (response.CheckIns?.Any() == true)
                    {
                        foreach (var pass in response.CheckIns)
                        {
                            LocalSettings.CheckIns.TryAdd(pass.Id, pass);
                        }
                    }
                }

                // On success the page switches to receipt options and turns off the terminal
                // message and card mode.
                ShowReceiptOptions = true;
                ShowTerminalMessage = false;
                CardPay = false;

            }
            catch (Exception exception)
            {
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(exception);
                    await UserDialogs.Instance.AlertAsync(exception.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline,
                        AppResources.StringOK);
                }
            }
        }

        /// <summary>
        /// Shows the terminal service's failure text as an error alert and changes no page state.
        /// </summary>
        private async void OnPaymentIntentFailure(string message)
        {
            await UserDialogs.Instance.AlertAsync(message,
                AppResources.StringError,
                AppResources.StringOK);
        }

        /// <summary>
        /// Sends the current cart (service items, comps, offers and points) so the server can
        /// update the visit after an offer change. The returned bool is not used. A missing visit
        /// sends an empty visit id and a missing pass an empty tier level.
        /// </summary>
        private async Task UpdateVisitOnOfferApplied()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();

                await ServiceClient.PostAsync<UpdateVisitOnOfferAppliedRequest, bool>(MethodOperations.Create,
                    "Post",
                    "{0}/Customer/UpdateVisitOnOfferChange",
                    new UpdateVisitOnOfferAppliedRequest
                    {
                        VisitId = _visit?.Id ?? string.Empty,
                        BranchId = App.Branch.BranchId,
                        CustomerTierLevel = Pass?.TierLevel ?? string.Empty,
                        Comps = _orderComps?.ToList(),
                        Offers = GetCampaignOffers(),
                        PointsRedemption = GetPointsToRedeem(),
                        ServiceItems = _serviceItemList.ToList()
                    }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception exception)
            {
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(exception);
                    await UserDialogs.Instance.AlertAsync(exception.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline,
                        AppResources.StringOK);
                }
            }
        }

        /// <summary>
        /// A clash exists only when an ongoing plan was found earlier and the checkout list has an
        /// AMC plan. In that case the confirmation is shown and the user's choice calls
        /// ActivateNow, AddToQueue or CloseConfirmConflictingPlans. Otherwise the plan activates
        /// immediately and the flow moves on to addresses.
        /// </summary>
        private void CheckForConflictingPlans()
        {
            if (_currentOngoingCustomerAMCPlan != null && AMCHelper.IsAMCPlanPresentInServiceItems(_serviceItemCheckOutList))
            {
                _conflictingPlansFound = true;
                ConfirmConflictingPlans = true;
            }
            else
            {
                _activateNow = true;
                DisplayAddressTypes();
            }
        }

        private void ActivateNow()
        {
            _activateNow = true;
            ConfirmConflictingPlans = false;
            DisplayAddressTypes();
        }

        /// <summary>
        /// Queuing starts the new plan at midnight of the day after the current plan ends; an end
        /// at 10:00 on day N gives 00:00 on day N+1. With no ongoing plan, _planStartDT keeps its
        /// earlier value.
        /// </summary>
        private void AddToQueue()
        {
            _activateNow = false;
            ConfirmConflictingPlans = false;
            if (_currentOngoingCustomerAMCPlan != null)
            {
                _planStartDT = _currentOngoingCustomerAMCPlan.EndDT.AddDays(1).Date;
            }

            DisplayAddressTypes();
        }

        /// <summary>
        /// Only hides the dialog: _activateNow and _planStartDT keep their earlier values and the
        /// flow does not continue.
        /// </summary>
        private void CloseConfirmConflictingPlans()
        {
            ConfirmConflictingPlans = false;
        }

        /// <summary>
        /// When the pass has a customer, the customer is loaded from storage without a loader,
        /// ship-to defaults to their home location, and ship-from joins six branch address fields
        /// with commas, so empty fields leave consecutive commas. The reverse-charge answer
        /// defaults to No. Without a customer, the flow goes straight to payment types or, when
        /// nothing is owed, to a cash booking.
        /// </summary>
        private async void DisplayAddressTypes()
        {
            if (!string.IsNullOrWhiteSpace(Pass?.CustomerId))
            {
                var customer = await StorageClient.GetAsync<Customer>(Pass.CustomerId, Pass.CustomerId);
                ShippingToDefaultAddress = customer?.HomeLocation;
                ShippingFromDefaultAddress = App.Branch.Address + "," + App.Branch.AddressLine2 + "," + App.Branch.AddressLine3 + "," + App.Branch.City + "," + App.Branch.State + "," + App.Branch.Country;
                ShippingToDefault = true;
                ShippingFromDefault = true;
                // This is a toggle, so a second call hides the address panel again.
                ShowAddressTypes = !ShowAddressTypes;
                Yes = false;
                No = true;
            }
            else
            {
                // The net total is the sum of TotalPrice minus DiscountTotal; items of 100 with 20
                // off and 50 with none give 130. A null list makes the comparison false, so it
                // takes the cash branch.
                if (_serviceItemList?.Sum(c => c.TotalPrice - c.DiscountTotal) > decimal.Zero)
                {
                    DisplayPaymentTypes();
                }
                else
                {
                    CashKeypadValue = "0.00";
                    CashKeypadBalance = PaymentAmount.ToString("C2");
                    Cash = true;
                    await ProcessIndianPayments();
                }
            }
        }

        /// <summary>
        /// With a pass, India branches first add the from and to addresses, then copy the Yes
        /// answer into ReverseChargeAppilicable. Without a pass the payment QR code is shown
        /// instead. HideButtons always mirrors the toggled ShowPaymentTypes.
        /// </summary>
        private async void DisplayPaymentTypes()
        {
            ShowAddressTypes = false;
            Upi = NetBanking = CardPay = PayTerminal = PayLater = PayNow = Cash = AutoPay = false;
            if (Pass != null)
            {
                if (App.Branch.IsBusinessCountryIndia())
                {
                    UserDialogs.Instance.ShowLoading();
                    await AddFromAddress();
                    await AddToAddress();
                    ReverseChargeAppilicable = Yes;
                    UserDialogs.Instance.HideLoading();
                }

                if (_serviceItemList?.Sum(c => c.TotalPrice - c.DiscountTotal) > decimal.Zero)
                {
                    ShowPaymentTypes = !ShowPaymentTypes;
                    HideButtons = ShowPaymentTypes;
                }
                else
                {
                    // A zero or negative net total skips the choice of payment type and is booked
                    // as cash through ProcessIndianPayments.
                    CashKeypadValue = "0.00";
                    CashKeypadBalance = PaymentAmount.ToString("C2");
                    Cash = true;
                    await ProcessIndianPayments();
                }
            }
            else
            {
                ShowQRCode = true;
                ShowPaymentTypes = !ShowPaymentTypes;
                HideButtons = ShowPaymentTypes;
                DisplayQRCode();
            }
        }

        /// <summary>
        /// Central booking step. It hides keypads, QR codes and receipt options, and blocks
        /// navigation until the finally block runs. A negative amount returns silently while zero
        /// carries on. AutoPay and PayNow each need the user to confirm first.
        /// </summary>
        private async void Book()
        {
            try
            {
                CanNavigate = false;
                ShowKeypad = false;
                ProcessingPayNow = false;
                PayNowReceived = false;
                ShowQRCode = false;
                Keypad = false;
                ShowReceiptOptions = false;
                ConfirmConflictingPlans = false;
                if (PaymentAmount < decimal.Zero)
                {
                    return;
                }

                if (AutoPay && !await UserDialogs.Instance.ConfirmAsync(AppMessages.BookAutoPay,
                        AppResources.StringConfirm, AppResources.StringOK, AppResources.StringCancel))
                {
                    return;
                }

                if (PayNow && !await UserDialogs.Instance.ConfirmAsync(AppMessages.BookMobilePay,
                    AppResources.StringConfirm, AppResources.StringOK, AppResources.StringCancel))
                {
                    return;
                }

                // The cash drawer path finishes asynchronously in CashDrawerStatusAction, which
                // books the payment and hides the loader. When the drawer is unreachable, the
                // loader shown here is hidden before the alert.
                if (Cash && CashDrawerInstalled)
                {
                    // When the drawer is not connected, a loader is shown and a connection attempt
                    // is made; the next check reads CashDrawerConnected again after that call.
                    if (CashDrawerConnected == 0)
                    {
                        UserDialogs.Instance.ShowLoading();
                        ConnectCashDrawer();
                    }

                    if (!string.IsNullOrWhiteSpace(LocalSettings.CashDrawer.PortName) && CashDrawerConnected != 0)
                    {
                        // The drawer status is queried on the stored port, and
                        // CashDrawerStatusAction receives the result.
                        StarPrintCommunicationService.GetDeviceStatus(
                            LocalSettings.CashDrawer.PortName,
                            string.Empty,
                            10000,
                            CashDrawerStatusAction);
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(AppMessages.CashDrawerDisconnected,
                            AppResources.StringInfo, AppResources.StringOK);
                    }
                }
                else
                {
                    // Modes other than cash with an installed drawer book at once under a loader.
                    UserDialogs.Instance.ShowLoading();
                    await ProcessIndianPayments();
                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (Exception exception)
            {
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(exception);
                    await UserDialogs.Instance.AlertAsync(exception.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline,
                        AppResources.StringOK);
                }
            }
            finally
            {
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Runs the drawer result on the main thread because it shows dialogs and calls
        /// ProcessIndianPayments. Success opens the drawer before booking, and failure hides the
        /// loader and reports that the drawer is disconnected.
        /// </summary>
        private void CashDrawerStatusAction(Result result, IPrinterStatus status)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result == Result.Success)
                {
                    OpenCashDrawer();
                    await ProcessIndianPayments();
                    UserDialogs.Instance.HideLoading();
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppMessages.CashDrawerDisconnected,
                        AppResources.StringInfo, AppResources.StringOK);
                }
            });
        }

        /// <summary>
        /// Looks up the customer's active AMC plans and returns the first one whose range covers
        /// today's UTC date, meaning StartDT &lt;= today &lt;= EndDT. A null response or an
        /// exception also returns null, so a failed lookup is treated as no clash. Unlike the other
        /// requests, this one sends BusinessId rather than Id.
        /// </summary>
        private async Task<CustomerAMCPlan> GetOngoingCustomerAMCPlans()
        {
            // AMC plans apply only to Automobile businesses with a non-business pass and known
            // vehicle details. In every other case the method returns null, which means no
            // conflict.
            if (App.BusinessEntityConfiguration.Category != BusinessCategories.Automobile
                || Pass == null || Pass.IsBusiness || _vehicleDetails == null)
            {
                return null;
            }

            try
            {
                UserDialogs.Instance.ShowLoading();

                var response = await ServiceClient.PostAsync<GetCustomerAMCPlansRequest, List<CustomerAMCPlan>>(
                    MethodOperations.Create,
                    "Post",
                    "{0}/AMC/GetActiveCustomerAMCPlans",
                    new GetCustomerAMCPlansRequest
                    {
                        BusinessId = App.BusinessEntityConfiguration.BusinessId,
                        PassId = Pass?.Id,
                        VehicleNumber = _vehicleDetails?.Number
                    }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();

                if (response != null)
                {
                    return response.FirstOrDefault(c =>
                        DateTime.UtcNow.Date >= c.StartDT && DateTime.UtcNow.Date <= c.EndDT);
                }
            }
            catch (Exception exception)
            {
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(exception);
                    await UserDialogs.Instance.AlertAsync(exception.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline,
                        AppResources.StringOK);
                }
            }

            return null;
        }
    }
}
