/*
 * Manages a Stripe card reader connection for the payment screen. It also toggles the screen's
 * overlay panels, launches web card payment and pay-later QR codes, and exposes the bindable state
 * they use. The reader state is a single int, PaymentTerminalConnected, that holds one of three
 * constants. ConnectPaymentTerminal sets up the terminal manager, and discovery then runs through
 * OnReadersDiscovered, OnReaderConnectionSuccess or ScanTimeout, each of which settles that state.
 * SetupPaymentTerminal reads the same state to choose between skipping, disconnecting or going
 * straight to the terminals page. Most of the remaining members are properties that raise change
 * notifications through SetProperty.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Controls;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.Services;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Plugin.Permissions.Abstractions;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using static Xamarin.Forms.Device;
using PaymentMethod = SydaRel.Infopoint.Base.Struct.PaymentMethod;
using Permissions = Plugin.Permissions.CrossPermissions;
using static SydaRel.Infopoint.Mobile.Resx.AppResources;
using static SydaRel.Infopoint.Mobile.Resx.AppMessages;
using Xamarin.Stripe.Terminal.Forms;
using static SydaRel.Infopoint.Mobile.ViewModels.PaymentPageViewModel;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public partial class PaymentPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The three values stored in PaymentTerminalConnected. Connecting marks a discovery that
        /// has started and has not yet been settled by a callback.
        /// </summary>
        private const int TerminalDisconnected = 0;
        private const int TerminalConnecting = 1;
        private const int TerminalConnected = 2;

        /// <summary>
        /// Runs as async void, so callers cannot await it. It returns at once for India and UAE
        /// branches. CanNavigate is cleared while the method runs and set again on each path that
        /// reaches its end.
        /// </summary>
        private async void SetupPaymentTerminal()
        {
            if (App.Branch.IsBusinessCountryIndia() || App.Branch.IsBusinessCountryUAE())
                return;

            CanNavigate = false;

            // While a discovery is still running, nothing is done and navigation is re-enabled
            // straight away.
            if (PaymentTerminalConnected == TerminalConnecting)
            {
                CanNavigate = true;
                return;
            }

            // Only a connected reader triggers the confirmation. If the user declines, the reader
            // stays connected and the terminals page still opens. A disconnected reader goes
            // straight to navigation.
            bool disconnect = PaymentTerminalConnected == TerminalConnected;
            if (disconnect)
                disconnect = await UserDialogs.Instance.ConfirmAsync(DisconnectTerminal, StringConfirm, StringYes, StringNo);

            if (disconnect)
            {
                _stripeTerminalService.DisconnectReader();
                // The state is set back to disconnected only after a 1000 ms pause that follows
                // the disconnect request.
                await Task.Delay(1000);
                PaymentTerminalConnected = TerminalDisconnected;
            }

            // Reached on every path except the early returns above, whether or not a disconnect
            // took place.
            await NavigationService.NavigateAsync("PaymentTerminalsPage");
            CanNavigate = true;
        }

        /// <summary>
        /// Blank or whitespace messages are ignored, so the overlay keeps whatever it showed
        /// before.
        /// </summary>
        private void OnReaderMessage(string message)
        {
            if (!string.IsNullOrWhiteSpace(message))
            {
                ShowTerminalMessage = true;
                TerminalMessage = message;
            }
        }
        /// <summary>
        /// Cancels the in-progress terminal payment on the service before it clears the message
        /// overlay and the PayTerminal flag.
        /// </summary>
        private void CloseTerminalMessage()
        {
            _stripeTerminalService.CancelPayment();
            TerminalMessage = string.Empty;
            ShowTerminalMessage = false;
            PayTerminal = false;
        }
        private void CloseSidecarConfirmation()
        {
            ShowSidecarConfirmation = false;
        }
        /// <summary>
        /// The comparison is exact and case-sensitive. Any other text, including an empty string,
        /// counts as connected.
        /// </summary>
        private void OnReaderConnection(string message)
        {
            if (message != "Disconnected")
                PaymentTerminalConnected = TerminalConnected;
            else
                PaymentTerminalConnected = TerminalDisconnected;
        }

        /// <summary>
        /// Clearing _compServiceItem means the comps now apply to the whole order rather than to
        /// one item. ShowComp is toggled, so calling this twice hides the panel again.
        /// </summary>
        private void DisplayComp()
        {
            _compServiceItem = null;
            Comps.Clear();
            foreach (Discount d in _orderComps)
            {
                Comps.Add(d);
            }
            IsCompsAdded = Comps.Any();
            ShowComp = !ShowComp;
        }

        /// <summary>
        /// Items with a blank ProductId are ignored. Otherwise the Comps list is filled from the
        /// discounts of the first entry in _serviceItemList with the same ProductId, and that item
        /// is remembered as the comp target.
        /// </summary>
        private void DisplayItemComp(ServiceItemViewModel serviceItem)
        {
            if (!string.IsNullOrWhiteSpace(serviceItem.ProductId))
            {
                _compServiceItem = serviceItem;
                Comps.Clear();
                foreach (Discount d in _serviceItemList.Where(c => c.ProductId == serviceItem.ProductId).FirstOrDefault()?.Discounts)
                {
                    Comps.Add(d);
                }
                IsCompsAdded = Comps.Any();
                ShowComp = !ShowComp;
            }
        }

        /// <summary>
        /// A pure toggle: each call flips the tip panel's visibility.
        /// </summary>
        private void DisplayTip()
        {
            ShowTip = !ShowTip;
        }

        /// <summary>
        /// The Set/Save and Open pairs below only show or hide their panels. None of them stores
        /// any value.
        /// </summary>
        private void SetShowComments()
        {
            ShowComments = true;
        }
        private void SaveComments()
        {
            ShowComments = false;
        }
        private void OpenPaymentReceivedBy()
        {
            ShowPaymentProcessedBy = true;
        }
        private void SavePaymentReceivedBy()
        {
            ShowPaymentProcessedBy = false;
        }

        /// <summary>
        /// `?? false` binds tighter than `?:`, so a null service or a false IsTerminalConnected
        /// both give TerminalDisconnected. A connection attempt follows only when the reader is
        /// disconnected and a non-blank TerminalId preference is saved.
        /// </summary>
        private async Task ConnectPaymentTerminal()
        {
            PaymentTerminalConnected = _stripeTerminalService?.IsTerminalConnected ?? false ? TerminalConnected : TerminalDisconnected;
            if (PaymentTerminalConnected == TerminalDisconnected && !string.IsNullOrWhiteSpace(Preferences.Get("TerminalId", string.Empty)))
            {
                // Set before the location await, so a SetupPaymentTerminal call made meanwhile
                // sees Connecting and leaves the reader alone.
                PaymentTerminalConnected = TerminalConnecting;

                // The location is requested before the IsLocationServicesEnabled check below, and
                // discovery only proceeds if that check passes.
                await Utils.GetCurrentLocation();

                if (LocalSettings.IsLocationServicesEnabled)
                {
                    // The terminal manager is set up only once per app session through this flag.
                    // If the flag is already set, the state goes back to disconnected and no
                    // discovery runs here.
                    if (!LocalSettings.IsTerminalConnectionInitialized)
                    {
                        try
                        {
                            // The flag is set right after the manager is created and before
                            // discovery starts. If DiscoverReaders throws, the catch clears it
                            // again.
                            _stripeTerminalService.InitTerminalManager(new StripeTokenFetchService());
                            LocalSettings.IsTerminalConnectionInitialized = true;

                            // Searches for 60 units of timeout with the given device type and
                            // discovery method on real hardware. Results go to OnReadersDiscovered
                            // and expiry goes to ScanTimeout. The state stays Connecting until one
                            // of them runs.
                            _stripeTerminalService.DiscoverReaders(
                                new StripeDiscoveryConfiguration()
                                {
                                    TimeOut = 60,
                                    DeviceType = "Chipper2X",
                                    DiscoveyMethod = "BluetoothScan",
                                    IsSimulated = false
                                },
                                OnReadersDiscovered,
                                ScanTimeout);
                        }
                        catch (System.Exception)
                        {
                            // Dismisses any loading indicator that is showing, so the screen is
                            // not left blocked after the failure.
                            UserDialogs.Instance.HideLoading();
                            // Clears the flag so the next attempt starts setup again. The
                            // connection state goes back to disconnected.
                            LocalSettings.IsTerminalConnectionInitialized = false;
                            PaymentTerminalConnected = TerminalDisconnected;
                        }
                    }
                    else
                    {
                        PaymentTerminalConnected = TerminalDisconnected;
                    }
                }
                else
                {
                    // With location services off, the attempt ends as disconnected and the user is
                    // told why.
                    PaymentTerminalConnected = TerminalDisconnected;
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorLocationServicesNotEnabled, AppResources.StringInfo, AppResources.StringOK);
                }
            }
        }

        /// <summary>
        /// A reader matches when the last five characters of its serial number equal the saved
        /// TerminalId. For example, serial "XY00012345" yields "12345". The first match is
        /// connected. A null list or no match ends as disconnected.
        /// </summary>
        private void OnReadersDiscovered(IList<StripeTerminalReader> readers)
        {
            if (readers != null && readers.Any(c => c.SerialNumber.Substring(c.SerialNumber.Length - 5) == Preferences.Get("TerminalId", string.Empty)))
            {
                _stripeTerminalService.ConnectToReader(readers.First(c => c.SerialNumber.Substring(c.SerialNumber.Length - 5) == Preferences.Get("TerminalId", string.Empty)), OnReaderConnectionSuccess);
            }
            else
                PaymentTerminalConnected = TerminalDisconnected;
        }
        /// <summary>
        /// Runs as async void from the service callback. On success it stops discovery so scanning
        /// does not go on, then marks the reader connected. On failure or a null result it resets
        /// the state and shows the error, or "Unknown error" when no error is given.
        /// </summary>
        private async void OnReaderConnectionSuccess(ReaderConnectionResult result)
        {
            if (result?.IsConnected ?? false)
            {
                _stripeTerminalService.CancelDiscover();
                PaymentTerminalConnected = TerminalConnected;
            }
            else
            {
                PaymentTerminalConnected = TerminalDisconnected;
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(result?.ErrorMessage ?? "Unknown error", AppResources.StringError, AppResources.StringOK);
            }
        }
        /// <summary>
        /// Only resets the state when the service reports no connection, so a reader that connected
        /// before the timeout keeps TerminalConnected.
        /// </summary>
        private void ScanTimeout()
        {
            if (!_stripeTerminalService.IsTerminalConnected)
            {
                PaymentTerminalConnected = TerminalDisconnected;
            }
        }

        /// <summary>
        /// The setter passes TipChanged as SetProperty's callback, so tip recalculation is tied to
        /// changes of this text.
        /// </summary>
        public string TipAmount
        {
            get => _tipAmount;
            set => SetProperty(ref _tipAmount, value, TipChanged);
        }

        /// <summary>
        /// Builds the local card-pay page address from the payments key, the charge caption, the
        /// amount and the pass holder's name, or an empty string without one. `{2:C2}` formats the
        /// amount as currency with two decimals in the current culture. For example, 12.5 becomes
        /// "$12.50" under en-US, and it follows the caption after a space.
        /// </summary>
        void LaunchCardPay()
        {
            HybridWebView hybridWebView = new HybridWebView
            {
                Uri = string.Format("stripecardpay.html?pk={0}&bt={1} {2:C2}&name={3}", LocalSettings.PaymentsKey, StringCharge, PaymentAmount, Pass?.UserName ?? string.Empty),
            };
            Source = hybridWebView;
            // The page calls back with a string. Non-empty data is parsed as a PaymentMethod on
            // the main thread, and then its name and method id drive ProcessPayment. Parse or
            // payment errors are sent to App Center and shown in an alert. An empty string closes
            // the card-pay panel.
            Source.RegisterAction(data =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (!string.IsNullOrWhiteSpace(data))
                    {
                        try
                        {
                            PaymentMethod pm = Newtonsoft.Json.JsonConvert.DeserializeObject<PaymentMethod>(data);
                            if (pm != null)
                            {
                                CustomerName = pm.Name;
                                await ProcessPayment(pm.MethodId);
                            }
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);
                            await UserDialogs.Instance.AlertAsync(ex.Message, AppResources.StringError, AppResources.StringOK);
                        }
                    }
                    else
                    {
                        CardPay = false;
                    }
                });
            });
            // The panel is shown only after the callback is registered, so a reply from the page
            // always has a handler.
            CardPay = true;
        }

        /// <summary>
        /// The QR code encodes the service URL, then "/home/paylater?data=", then the payload. The
        /// barcode view is created on first use and only its value is replaced afterwards. The size
        /// requests are applied on every call.
        /// </summary>
        private void LaunchPayLater()
        {
            string qrData = Utils.GetServiceUrl() + "/home/paylater?data=" + GetQRCodePayload();
            if (PayLaterQRCode == null)
            {
                PayLaterQRCode = new ZXingBarcodeImageView
                {
                    BarcodeFormat = ZXing.BarcodeFormat.QR_CODE,
                    BarcodeOptions = new ZXing.QrCode.QrCodeEncodingOptions
                    {
                        Height = 450,
                        Width = 450,
                    },
                    BarcodeValue = qrData,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                };
            }
            else
            {
                PayLaterQRCode.BarcodeValue = qrData;
            }
            PayLaterQRCode.WidthRequest = 450;
            PayLaterQRCode.HeightRequest = 450;
            ShowPayLaterQRCode = true;
        }

        /// <summary>
        /// Runs as async void. It hides the QR code, waits for the user to dismiss the info alert,
        /// and then clears the popup stack with PayLater=true for the receiving page.
        /// </summary>
        async void ClosePayLater()
        {
            ShowPayLaterQRCode = false;
            await UserDialogs.Instance.AlertAsync(AppMessages.PayLaterInfo, StringPayLater, StringOK);
            await NavigationService.ClearPopupStackAsync(new NavigationParameters { { "PayLater", true } }, true);
        }

        /// <summary>
        /// Closing the cash booking also hides its keypad.
        /// </summary>
        private void CloseBookCash()
        {
            Cash = false;
            Keypad = false;
        }

        /// <summary>
        /// Custom make/model entry skips the lookup entirely. Otherwise the model list and the
        /// chosen model are cleared first, so a stale model never survives a make change. Models
        /// are loaded only for a non-blank make.
        /// </summary>
        private void OnSelectMake()
        {
            if (IsCustomMakeModel)
            {
                return;
            }
            VehicleModels?.Clear();
            VehicleModel = string.Empty;
            if (!string.IsNullOrWhiteSpace(VehicleMake))
            {
                VehicleModels = AutomobileHelperMethods.GetModels(VehicleMake);
            }
        }

        /// <summary>
        /// Requires a non-blank name and exactly four characters in CardLast4. For example, "4242"
        /// passes but "424" or "42424" do not. Digits are not checked.
        /// </summary>
        private void CardDetailsFulfilled()
        {
            IsDetailsFilled = !string.IsNullOrWhiteSpace(NameOnCard) && !string.IsNullOrWhiteSpace(CardLast4) && CardLast4.Length == 4;
        }

        /// <summary>
        /// Six independent percentage flags, from 0 to 25. Nothing in this part keeps them
        /// exclusive of one another.
        /// </summary>
        public bool Pct0
        {
            get => _pct0;
            set => SetProperty(ref _pct0, value);
        }

        public bool Pct5
        {
            get => _pct5;
            set => SetProperty(ref _pct5, value);
        }

        public bool Pct10
        {
            get => _pct10;
            set => SetProperty(ref _pct10, value);
        }

        public bool Pct15
        {
            get => _pct15;
            set => SetProperty(ref _pct15, value);
        }

        public bool Pct20
        {
            get => _pct20;
            set => SetProperty(ref _pct20, value);
        }

        public bool Pct25
        {
            get => _pct25;
            set => SetProperty(ref _pct25, value);
        }

        /// <summary>
        /// Visibility and availability flags for each payment option. LaunchCardPay, CloseBookCash
        /// and CloseTerminalMessage write CardPay, Cash and PayTerminal.
        /// </summary>
        public bool Cash
        {
            get => _cash;
            set => SetProperty(ref _cash, value);
        }

        public bool PayTerminal
        {
            get => _payTerminal;
            set => SetProperty(ref _payTerminal, value);
        }

        public bool AutoPay
        {
            get => _autoPay;
            set => SetProperty(ref _autoPay, value);
        }

        public bool CanAutoPay
        {
            get => _canAutoPay;
            set => SetProperty(ref _canAutoPay, value);
        }

        public bool ShowUpiQRCode
        {
            get => _showUpiQRCode;
            set => SetProperty(ref _showUpiQRCode, value);
        }

        public bool PayNow
        {
            get => _payNow;
            set => SetProperty(ref _payNow, value);
        }

        public bool CanPayNow
        {
            get => _canPayNow;
            set => SetProperty(ref _canPayNow, value);
        }

        public bool ProcessingPayNow
        {
            get => _processingPayNow;
            set => SetProperty(ref _processingPayNow, value);
        }

        public bool PayNowReceived
        {
            get => _payNowReceived;
            set => SetProperty(ref _payNowReceived, value);
        }

        public bool PayLater
        {
            get => _payLater;
            set => SetProperty(ref _payLater, value);
        }

        public bool CanPayLater
        {
            get => _canPayLater;
            set => SetProperty(ref _canPayLater, value);
        }

        public bool IsAddCompEnabled
        {
            get => _isAddCompEnabled;
            set => SetProperty(ref _isAddCompEnabled, value);
        }

        public bool IsCompsAdded
        {
            get => _isCompsAdded;
            set => SetProperty(ref _isCompsAdded, value);
        }

        public bool ShowKeypad
        {
            get => _showKeypad;
            set => SetProperty(ref _showKeypad, value);
        }

        public bool ShowShortCut
        {
            get => _showShortCut;
            set => SetProperty(ref _showShortCut, value);
        }

        public bool Anonymous
        {
            get => _anonymous;
            set => SetProperty(ref _anonymous, value);
        }

        public bool ShowQRCode
        {
            get => _showQRCode;
            set => SetProperty(ref _showQRCode, value);
        }

        public bool ShowReceiptOptions
        {
            get => _showReceiptOptions;
            set => SetProperty(ref _showReceiptOptions, value);
        }

        public bool HideButtons
        {
            get => _hideButtons;
            set => SetProperty(ref _hideButtons, value);
        }

        public bool ShowTip
        {
            get => _showTip;
            set => SetProperty(ref _showTip, value);
        }

        public bool ShowComp
        {
            get => _showComp;
            set => SetProperty(ref _showComp, value);
        }

        public bool ShowPaymentTypes
        {
            get => _showPaymentTypes;
            set => SetProperty(ref _showPaymentTypes, value);
        }

        /// <summary>
        /// Changing whether tax or fees are included reruns SetTotals through SetProperty's
        /// callback.
        /// </summary>
        public bool TaxIncluded
        {
            get => _taxIncluded;
            set => SetProperty(ref _taxIncluded, value, SetTotals);
        }

        public bool FeesIncluded
        {
            get => _feesIncluded;
            set => SetProperty(ref _feesIncluded, value, SetTotals);
        }

        /// <summary>
        /// Holds TerminalDisconnected, TerminalConnecting or TerminalConnected. It is written by
        /// the setup, discovery and reader callbacks above.
        /// </summary>
        public int PaymentTerminalConnected
        {
            get => _paymentTerminalConnected;
            set => SetProperty(ref _paymentTerminalConnected, value);
        }

        public int CashDrawerConnected
        {
            get => _cashDrawerConnected;
            set => SetProperty(ref _cashDrawerConnected, value);
        }

        public bool PaymentTerminalUpdateAvailable
        {
            get => _paymentTerminalUpdateAvailable;
            set => SetProperty(ref _paymentTerminalUpdateAvailable, value);
        }

        public bool ShowTerminalMessage
        {
            get => _showTerminalMessage;
            set => SetProperty(ref _showTerminalMessage, value);
        }

        public bool ShowComments
        {
            get => _showComments;
            set => SetProperty(ref _showComments, value);
        }

        public bool ShowSidecar
        {
            get => _showSidecar;
            set => SetProperty(ref _showSidecar, value);
        }

        public bool ShowSidecarConfirmation
        {
            get => _showSidecarConfirmation;
            set => SetProperty(ref _showSidecarConfirmation, value);
        }

        public bool PrinterEnabled
        {
            get => _printerEnabled;
            set => SetProperty(ref _printerEnabled, value);
        }

        public bool Loyalty
        {
            get => _loyalty;
            set => SetProperty(ref _loyalty, value);
        }

        public bool CardPay
        {
            get => _cardPay;
            set => SetProperty(ref _cardPay, value);
        }

        public bool CanTerminalPay
        {
            get => _canTerminalPay;
            set => SetProperty(ref _canTerminalPay, value);
        }

        public bool ShowGST
        {
            get => _showGST;
            set => SetProperty(ref _showGST, value);
        }

        public bool ShowPayLaterQRCode
        {
            get => _showPayLaterQRCode;
            set => SetProperty(ref _showPayLaterQRCode, value);
        }

        public bool CashDrawerInstalled
        {
            get => _cashDrawerInstalled;
            set => SetProperty(ref _cashDrawerInstalled, value);
        }

        /// <summary>
        /// Amounts exposed for display. Of these, this part only reads PaymentAmount, when it
        /// builds the card-pay address.
        /// </summary>
        public decimal Total
        {
            get => _total;
            set => SetProperty(ref _total, value);
        }

        public decimal SubTotal
        {
            get => _subtotal;
            set => SetProperty(ref _subtotal, value);
        }

        public decimal Tax
        {
            get => _tax;
            set => SetProperty(ref _tax, value);
        }

        public decimal Fees
        {
            get => _fees;
            set => SetProperty(ref _fees, value);
        }

        public decimal Discount
        {
            get => _discount;
            set => SetProperty(ref _discount, value);
        }

        public decimal Tip
        {
            get => _tip;
            set => SetProperty(ref _tip, value);
        }

        public decimal PaymentAmount
        {
            get => _paymentAmount;
            set => SetProperty(ref _paymentAmount, value);
        }

        public decimal Paid
        {
            get => _paid;
            set => SetProperty(ref _paid, value);
        }

        public decimal SelectedCompValue
        {
            get => _selectedCompValue;
            set => SetProperty(ref _selectedCompValue, value);
        }

        /// <summary>
        /// Separate tax components, paired with the ShowGST flag.
        /// </summary>
        public decimal CGST
        {
            get => _cgst;
            set => SetProperty(ref _cgst, value);
        }

        public decimal SGST
        {
            get => _sgst;
            set => SetProperty(ref _sgst, value);
        }

        /// <summary>
        /// Keypad entries and the cash balance are held as text, not as numbers.
        /// </summary>
        public string KeypadValue
        {
            get => _keypadValue;
            set => SetProperty(ref _keypadValue, value);
        }

        public string CashKeypadValue
        {
            get => _cashKeypadValue;
            set => SetProperty(ref _cashKeypadValue, value);
        }

        public string CashKeypadBalance
        {
            get => _cashKeypadBalance;
            set => SetProperty(ref _cashKeypadBalance, value);
        }

        public string PayNowText
        {
            get => _payNowText;
            set => SetProperty(ref _payNowText, value);
        }

        /// <summary>
        /// _emailSent is cleared on every assignment, even when the value is unchanged, so a
        /// re-entered address can be sent to again.
        /// </summary>
        public string EmailIds
        {
            get => _emailIds;
            set
            {
                SetProperty(ref _emailIds, value);
                _emailSent = false;
            }
        }

        /// <summary>
        /// Same rule as EmailIds: any assignment clears _smsSent.
        /// </summary>
        public string MobileNumbers
        {
            get => _mobileNumbers;
            set
            {
                SetProperty(ref _mobileNumbers, value);
                _smsSent = false;
            }
        }

        /// <summary>
        /// Filled by OnReaderMessage and cleared by CloseTerminalMessage.
        /// </summary>
        public string TerminalMessage
        {
            get => _terminalMessage;
            set => SetProperty(ref _terminalMessage, value);
        }

        public string Comments
        {
            get => _comments;
            set => SetProperty(ref _comments, value);
        }

        public string CustomerName
        {
            get => _customerName;
            set => SetProperty(ref _customerName, value);
        }

        public bool Upi
        {
            get => _upi;
            set => SetProperty(ref _upi, value);
        }

        public bool ProcessingUpi
        {
            get => _processingUpi;
            set => SetProperty(ref _processingUpi, value);
        }

        public string UpiPaymentCaption
        {
            get => _upiPaymentCaption;
            set => SetProperty(ref _upiPaymentCaption, value);
        }

        /// <summary>
        /// LaunchCardPay reads this customer's UserName, falling back to an empty string when it is
        /// null.
        /// </summary>
        public CustomerViewModel Pass
        {
            get => _pass;
            set => SetProperty(ref _pass, value);
        }

        public OfferTypes SelectedCompType
        {
            get => _selectedCompType;
            set => SetProperty(ref _selectedCompType, value);
        }

        public ZXingBarcodeImageView QRCode
        {
            get => _qrCode;
            set => SetProperty(ref _qrCode, value);
        }

        public ZXingBarcodeImageView QRCode1
        {
            get => _qrCode1;
            set => SetProperty(ref _qrCode1, value);
        }

        public ZXingBarcodeImageView UpiQRCode
        {
            get => _upiQRCode;
            set => SetProperty(ref _upiQRCode, value);
        }

        /// <summary>
        /// Created lazily by LaunchPayLater and reused after that.
        /// </summary>
        public ZXingBarcodeImageView PayLaterQRCode
        {
            get => _payLaterQRCode;
            set => SetProperty(ref _payLaterQRCode, value);
        }

        /// <summary>
        /// Replaced on each LaunchCardPay with a new web view carrying the payment callback.
        /// </summary>
        public HybridWebView Source
        {
            get => _source;
            set => SetProperty(ref _source, value);
        }

        public ObservableCollection<OfferViewModel> Offers
        {
            get => _offers;
            set => SetProperty(ref _offers, value);
        }

        /// <summary>
        /// Rebuilt in place by DisplayComp and DisplayItemComp rather than replaced, so bindings to
        /// the same collection see the changes.
        /// </summary>
        public ObservableCollection<Discount> Comps
        {
            get => _comps;
            set => SetProperty(ref _comps, value);
        }

        public ObservableCollection<ServiceItemViewModel> ServiceItems
        {
            get => _serviceItems;
            set => SetProperty(ref _serviceItems, value);
        }

        public ObservableCollection<StripeTerminalReader> Terminals
        {
            get => _terminals;
            set => SetProperty(ref _terminals, value);
        }

        /// <summary>
        /// Shipping address choices. Default and new addresses each have their own text and flag
        /// for both the destination and the origin.
        /// </summary>
        public bool ShowAddressTypes
        {
            get => _showAddressTypes;
            set => SetProperty(ref _showAddressTypes, value);
        }

        public string ShippingToDefaultAddress
        {
            get => _shippingToDefaultAddress;
            set => SetProperty(ref _shippingToDefaultAddress, value);
        }

        public string ShippingToNewAddress
        {
            get => _shippingToNewAddress;
            set => SetProperty(ref _shippingToNewAddress, value);
        }

        public bool ShippingToDefault
        {
            get => _shippingToDefault;
            set => SetProperty(ref _shippingToDefault, value);
        }

        public bool ShippingToNew
        {
            get => _shippingToNew;
            set => SetProperty(ref _shippingToNew, value);
        }

        public string ShippingToStateCode
        {
            get => _shippingToStateCode;
            set => SetProperty(ref _shippingToStateCode, value);
        }

        public string ShippingFromDefaultAddress
        {
            get => _shippingFromDefaultAddress;
            set => SetProperty(ref _shippingFromDefaultAddress, value);
        }

        public string ShippingFromNewAddress
        {
            get => _shippingFromNewAddress;
            set => SetProperty(ref _shippingFromNewAddress, value);
        }
    }
}
