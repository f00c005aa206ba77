/*
 * Runs a point-of-sale sidecar screen where a customer reviews a visit, picks a tip and pays. On
 * navigation it loads the stored POS data, builds a device token, connects to the action hub and
 * reads the business's loyalty flag and image. A visit arrives through the "ConfirmVisitRequest"
 * message, which fills the line items and totals. Tip commands and free-text edits recompute the
 * total through SetTotal and GetFees, and Confirm posts the visit with a flag saying whether
 * anything changed. "BookingComplete" then opens receipt options for SMS and email, "CloseVisit"
 * clears the screen, and loyalty or pay-later payment is offered as a QR code built from the
 * serialized, compressed request.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Models;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    /// <summary>
    /// Holds one visit at a time in _walletPayRequest. Several commands dereference it, so they
    /// depend on a "ConfirmVisitRequest" message having arrived first.
    /// </summary>
    public class SidecarPageViewModel : ViewModelBase
    {
        public DelegateCommand CommandSMS { get; private set; }
        public DelegateCommand CommandEmail { get; private set; }
        public DelegateCommand CommandClose { get; set; }
        public DelegateCommand CommandConfirm { get; set; }
        public DelegateCommand CommandPayLater { get; set; }
        public DelegateCommand CommandPayLoyalty { get; set; }
        public DelegateCommand CommandCloseStatus { get; set; }
        public DelegateCommand CommandClosePayLater { get; set; }
        public DelegateCommand CommandClosePayLoyalty { get; set; }
        public DelegateCommand CommandCloseReceiptOptions { get; set; }
        /// <summary>
        /// The parameter is the tip percentage as text; SetTip recognises 0, 5, 10, 15, 20 and 25.
        /// </summary>
        public DelegateCommand<String> CommandTip { get; set; }

        #region Properties
        /// <summary>
        /// For a recognised percentage SetTip sets exactly one of these flags; SetSidecarData
        /// clears them all when a new visit loads.
        /// </summary>
        private bool _pct0;
        private bool _pct5;
        private bool _pct10;
        private bool _pct15;
        private bool _pct20;
        private bool _pct25;
        private bool _showVisit;
        private bool _canPay;
        private bool _paymentTerminalConnected;
        private bool _showTerminalMessage;
        private bool _showReceiptOptions;
        /// <summary>
        /// Set to true by SetTip and by a parsed TipChanged, sent to the server by Confirm, and
        /// reset by the "BookingComplete" and "CloseVisit" handlers.
        /// </summary>
        private bool _dataChanged;
        private bool _showStatus;
        private bool _loyalty;
        private bool _showFees;
        private bool _showPayLaterQRCode;
        private bool _canPayLater;
        private bool _showQRCode;

        private decimal _subtotal;
        private decimal _addedTip;
        private decimal _total;
        private decimal _tax;
        /// <summary>
        /// Working tip used in every total; AddedTip mirrors it for binding and is what Confirm and
        /// LaunchPayLater write into the request.
        /// </summary>
        private decimal _tip;
        private decimal _fees;
        /// <summary>
        /// Subtotal plus tax as loaded, without tip or fees, used as the base for percentage tips.
        /// Example: subtotal 40.00 and tax 3.20 give 43.20, and a 15% tip becomes 6.48.
        /// </summary>
        private decimal _originalTotal;

        private string _tipAmount;
        private string _terminalMessage;
        private string _emailIds;
        private string _mobileNumbers;
        private string _sidecarImageUrl;

        private POSData _posData;
        /// <summary>
        /// Fee method as delivered with the visit. LaunchPayLater swaps in the pay-later method;
        /// ClosePayLater and Confirm put this one back.
        /// </summary>
        private FeeMethod _originalFeeMethod;
        private BusinessEntity _businessEntity;

        private WalletPayRequest _walletPayRequest;

        private ZXingBarcodeImageView _qrCode;
        private ZXingBarcodeImageView _payLaterQRCode;

        private ObservableCollection<ServiceItemViewModel> _serviceItems = new ObservableCollection<ServiceItemViewModel>();

        public bool Pct0
        {
            get => _pct0; set => SetProperty(ref _pct0, value);
        }

        public bool Pct5
        {
            get => _pct5; set => SetProperty(ref _pct5, value);
        }

        public bool Pct10
        {
            get => _pct10; set => SetProperty(ref _pct10, value);
        }

        public bool Pct15
        {
            get => _pct15; set => SetProperty(ref _pct15, value);
        }

        public bool Pct20
        {
            get => _pct20; set => SetProperty(ref _pct20, value);
        }

        public bool Pct25
        {
            get => _pct25; set => SetProperty(ref _pct25, value);
        }

        public bool CanPay
        {
            get => _canPay; set => SetProperty(ref _canPay, value);
        }

        public bool ShowVisit
        {
            get => _showVisit; set => SetProperty(ref _showVisit, value);
        }

        public bool PaymentTerminalConnected
        {
            get => _paymentTerminalConnected; set => SetProperty(ref _paymentTerminalConnected, value);
        }

        public bool ShowTerminalMessage
        {
            get => _showTerminalMessage; set => SetProperty(ref _showTerminalMessage, value);
        }

        public bool ShowReceiptOptions
        {
            get => _showReceiptOptions; set => SetProperty(ref _showReceiptOptions, value);
        }

        public bool ShowStatus
        {
            get => _showStatus; set => SetProperty(ref _showStatus, value);
        }

        public bool Loyalty
        {
            get => _loyalty; set => SetProperty(ref _loyalty, value);
        }

        public bool ShowFees
        {
            get => _showFees; set => SetProperty(ref _showFees, value);
        }

        public bool CanPayLater
        {
            get => _canPayLater; set => SetProperty(ref _canPayLater, value);
        }

        public bool ShowQRCode
        {
            get => _showQRCode; set => SetProperty(ref _showQRCode, value);
        }

        public bool ShowPayLaterQRCode
        {
            get => _showPayLaterQRCode; set => SetProperty(ref _showPayLaterQRCode, value);
        }

        public decimal SubTotal
        {
            get => _subtotal; set => SetProperty(ref _subtotal, value);
        }

        public decimal AddedTip
        {
            get => _addedTip; set => SetProperty(ref _addedTip, value);
        }

        public decimal Tax
        {
            get => _tax; set => SetProperty(ref _tax, value);
        }

        public decimal Fees
        {
            get => _fees; set => SetProperty(ref _fees, value);
        }

        public decimal Total
        {
            get => _total; set => SetProperty(ref _total, value);
        }

        /// <summary>
        /// Prism calls TipChanged only when the text actually changes, so typing a tip and code
        /// that assigns TipAmount both recompute the totals.
        /// </summary>
        public string TipAmount
        {
            get => _tipAmount; set => SetProperty(ref _tipAmount, value, TipChanged);
        }

        public string TerminalMessage
        {
            get => _terminalMessage; set => SetProperty(ref _terminalMessage, value);
        }

        public string EmailIds
        {
            get => _emailIds; set => SetProperty(ref _emailIds, value);
        }

        public string MobileNumbers
        {
            get => _mobileNumbers; set => SetProperty(ref _mobileNumbers, value);
        }

        public string SidecarImageUrl
        {
            get => _sidecarImageUrl; set => SetProperty(ref _sidecarImageUrl, value);
        }

        public ZXingBarcodeImageView QRCode
        {
            get => _qrCode; set => SetProperty(ref _qrCode, value);
        }

        public ZXingBarcodeImageView PayLaterQRCode
        {
            get => _payLaterQRCode; set => SetProperty(ref _payLaterQRCode, value);
        }

        public ObservableCollection<ServiceItemViewModel> ServiceItems
        {
            get => _serviceItems; set => SetProperty(ref _serviceItems, value);
        }
        #endregion

        #region Functions
        /// <summary>
        /// Every command observes CanNavigate, so all of them are disabled while Close, SMSReceipt
        /// or EmailReceipt has it set to false.
        /// </summary>
        public SidecarPageViewModel(INavigationService navigationService, IStorageClient storageClient, IServiceClient serviceClient)
            : base(navigationService, serviceClient, storageClient)
        {
            CommandSMS = new DelegateCommand(SMSReceipt).ObservesCanExecute(() => CanNavigate);
            CommandEmail = new DelegateCommand(EmailReceipt).ObservesCanExecute(() => CanNavigate);
            CommandClose = new DelegateCommand(Close).ObservesCanExecute(() => CanNavigate);
            CommandConfirm = new DelegateCommand(Confirm).ObservesCanExecute(() => CanNavigate);
            CommandPayLater = new DelegateCommand(LaunchPayLater).ObservesCanExecute(() => CanNavigate);
            CommandPayLoyalty = new DelegateCommand(SetQRCode).ObservesCanExecute(() => CanNavigate);
            CommandTip = new DelegateCommand<string>(SetTip).ObservesCanExecute(() => CanNavigate);
            CommandCloseStatus = new DelegateCommand(CloseStatus).ObservesCanExecute(() => CanNavigate);
            CommandClosePayLater = new DelegateCommand(ClosePayLater).ObservesCanExecute(() => CanNavigate);
            CommandClosePayLoyalty = new DelegateCommand(ClosePayLoyalty).ObservesCanExecute(() => CanNavigate);
            CommandCloseReceiptOptions = new DelegateCommand(CloseReceiptOptions).ObservesCanExecute(() => CanNavigate);

            // Every subscription uses the shared LocalSettings.DummyObject as subscriber, so
            // unsubscribing first drops handlers left by an earlier instance and only this
            // instance's handler runs.
            MessagingCenter.Unsubscribe<object, WalletPayRequest>(LocalSettings.DummyObject, "ConfirmVisitRequest");
            MessagingCenter.Subscribe<object, WalletPayRequest>(LocalSettings.DummyObject, "ConfirmVisitRequest", (vm, walletPayRequest) =>
            {
                // Marshalled to the main thread so bound properties and the ServiceItems
                // collection change on the UI thread, whatever thread sent the message.
                Device.BeginInvokeOnMainThread(() =>
                {
                    SetSidecarData(walletPayRequest);
                });
            });

            MessagingCenter.Unsubscribe<object, CustomerVisit>(LocalSettings.DummyObject, "BookingComplete");
            // After a booking the status panel closes and receipt options open; the change flag is
            // cleared for the next visit.
            MessagingCenter.Subscribe<object, CustomerVisit>(LocalSettings.DummyObject, "BookingComplete", (vm, visit) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _dataChanged = false;
                    ShowStatus = false;

                    ShowReceiptOptions = true;
                });
            });

            MessagingCenter.Unsubscribe<object>(LocalSettings.DummyObject, "CloseVisit");
            // Drops the current request and hides every panel, returning the screen to its idle
            // state.
            MessagingCenter.Subscribe<object>(LocalSettings.DummyObject, "CloseVisit", (vm) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _dataChanged = false;
                    _walletPayRequest = null;

                    ShowPayLaterQRCode = false;
                    ShowQRCode = false;

                    ShowStatus = false;
                    ShowReceiptOptions = false;
                    ShowVisit = false;

                    EmailIds = string.Empty;
                    MobileNumbers = string.Empty;
                });
            });
        }

        /// <summary>
        /// Runs as async void, so callers cannot await it. The device token must exist before the
        /// hub connection and the service calls that read LocalSettings.DeviceInfo.Token. When no
        /// POSData is stored, nothing is loaded and Loyalty stays at its last value.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            _posData = await StorageClient.GetLocalGenericAsync<POSData>("POSData");

            if (_posData != null)
            {
                LocalSettings.DeviceInfo = new DeviceInformation
                {
                    Token = Utils.BuildToken(_posData.BusinessId + _posData.BranchId + _posData.SidecarId, 1440)
                };

                await Utils.EstablishActionHubConnection();

                _businessEntity = await StorageClient.GetAsync<BusinessEntity>(_posData.BusinessId, _posData.BusinessId, _posData.BusinessId, Utils.GetServiceUrl() + "/Business/GetBusiness");

                // A missing business leaves Loyalty and SidecarImageUrl unchanged; LaunchPayLater
                // also reads this field through a null-conditional.
                if (_businessEntity != null)
                {
                    Loyalty = _businessEntity.Loyalty;
                    SidecarImageUrl = _businessEntity.SidecarImageUrl;
                }
            }

            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// CanNavigate is false during disconnect and navigation, so the commands cannot fire while
        /// the page is leaving.
        /// </summary>
        private async void Close()
        {
            CanNavigate = false;

            await Utils.DisconnectFromActionHub();

            await NavigationService.GoBackAsync();

            CanNavigate = true;
        }

        /// <summary>
        /// Rebuilds the screen for a newly received visit. Each item is followed by its own
        /// item-level discounts, order-level discounts come last, and the totals are then derived
        /// from the visit figures.
        /// </summary>
        private void SetSidecarData(WalletPayRequest walletPayRequest)
        {
            Pct0 = Pct5 = Pct10 = Pct15 = Pct20 = Pct25 = false;

            CanPayLater = walletPayRequest.AcceptPayLater;

            ShowVisit = true;
            ShowStatus = false;
            ShowReceiptOptions = false;

            EmailIds = string.Empty;
            MobileNumbers = string.Empty;

            ServiceItems.Clear();

            _originalFeeMethod = walletPayRequest.FeeMethod;

            _walletPayRequest = walletPayRequest;
            // Taken from preferences; an empty string is used when no SidecarId has been stored.
            _walletPayRequest.SidecarId = Preferences.Get("SidecarId", string.Empty);

            // Items are shown in Sequence order. Discount rows carry a negated total and Discount
            // set to true, which SetTip and TipChanged rely on to sum the discounts back.
            foreach (ServiceItem serviceItem in walletPayRequest.Visit.ServiceItems.OrderBy(c => c.Sequence).ToList())
            {
                ServiceItems.Add(new ServiceItemViewModel(serviceItem.Quantity, serviceItem.Description, string.Empty, serviceItem.Price, serviceItem.TotalPrice, false, decimal.Zero));

                foreach (Discount discount in serviceItem.Discounts.Where(c => c.OrderLevel == false).ToList())
                {
                    ServiceItems.Add(new ServiceItemViewModel(discount.Quantity, discount.Description, discount.DescriptionDetail, discount.DiscountValue, discount.DiscountTotal * -1, true, decimal.Zero));
                }
            }

            // Order-level discounts from all items are merged by description: quantities and
            // totals are summed, while detail, value and points come from the first entry.
            // Example: two entries named "Member" with totals 2.00 and 3.00 become one row
            // totalling -5.00.
            foreach (var group in walletPayRequest.Visit.ServiceItems.OrderBy(c => c.Sequence).SelectMany(c => c.Discounts).Where(c => c.OrderLevel == true).GroupBy(d => d.Description))
            {
                ServiceItems.Add(new ServiceItemViewModel(group.Sum(c => c.Quantity), group.Key, group.First().DescriptionDetail, group.First().DiscountValue, group.Sum(c => c.DiscountTotal) * -1, true, decimal.Zero) { RedeemPoints = group.First().PointsRedemption });
            }

            ShowFees = _walletPayRequest.IncludeFees;

            Tax = walletPayRequest.Visit.Tax;
            // SubTotal here is the visit's spend minus its own discount figure; SetTip and
            // TipChanged later derive it from the discount rows instead.
            SubTotal = walletPayRequest.Visit.Spend - walletPayRequest.Visit.Discount;
            AddedTip = walletPayRequest.Visit.Tip;
            _originalTotal = SubTotal + Tax;
            _tip = walletPayRequest.Visit.Tip;
            // Assigning TipAmount can trigger TipChanged, which already needs _walletPayRequest,
            // so that field is set above.
            TipAmount = _tip.ToString("0.00");

            // A visit that already carries a tip keeps that amount, and no percentage button is
            // selected.
            if (AddedTip > 0)
            {
                _tip = AddedTip;
                TipAmount = _tip.ToString("0.00");
                Pct0 = false;
            }

            SetTotal();
        }

        /// <summary>
        /// Fees are always computed on subtotal, tax and tip but are added to Total only when the
        /// request includes fees. Example: 43.20 + 6.48 with a fixed fee of 0.50 gives a Total of
        /// 50.18, or 49.68 without fees.
        /// </summary>
        private void SetTotal()
        {
            Fees = GetFees(SubTotal + Tax + _tip);
            Total = SubTotal + Tax + _tip + (_walletPayRequest.IncludeFees ? Fees : decimal.Zero);
        }

        /// <summary>
        /// For a percentage fee the result is the amount times Value/100, rounded to cents, plus
        /// Constant. Example: 49.68 at 3% is 1.4904, rounded to 1.49, plus a constant of 0.30 gives
        /// 1.79. A non-positive amount or any other fee type returns 0.1. Math.Round on decimal
        /// rounds halves to even, so 1.245 becomes 1.24.
        /// </summary>
        private decimal GetFees(decimal amount)
        {
            if (amount <= 0)
            {
                return 0.1M;
            }
            else if (_walletPayRequest.FeeMethod.Type == FeeTypes.Fixed)
            {
                return _walletPayRequest.FeeMethod.Value;
            }
            else if (_walletPayRequest.FeeMethod.Type == FeeTypes.Percent)
            {
                return Math.Round(amount * (_walletPayRequest.FeeMethod.Value / 100), 2) + _walletPayRequest.FeeMethod.Constant;
            }
            else
            {
                return 0.1M;
            }
        }

        /// <summary>
        /// Serializes the whole request to JSON, compresses it and URL-encodes it into the query
        /// string of the wallet pay link. Unlike LaunchPayLater it does not write the tip or fee
        /// method into the request first. The image view is created once and afterwards only its
        /// value changes; the size is reapplied each time.
        /// </summary>
        private void SetQRCode()
        {
            string encodedData = HttpUtility.UrlEncode(Utils.Compress(Newtonsoft.Json.JsonConvert.SerializeObject(_walletPayRequest)));
            string QRCodeData = $"https://www.pay.example/wallet/pay?data={encodedData}";

            if (QRCode == null)
            {
                QRCode = new ZXingBarcodeImageView
                {
                    BarcodeFormat = ZXing.BarcodeFormat.QR_CODE,
                    BarcodeOptions = new QrCodeEncodingOptions
                    {
                        Height = 350,
                        Width = 350
                    },
                    BarcodeValue = QRCodeData,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand

                };
            }
            else
            {
                QRCode.BarcodeValue = QRCodeData;
            }

            QRCode.WidthRequest = 350;
            QRCode.HeightRequest = 350;

            ShowQRCode = true;
        }

        /// <summary>
        /// The pay-later fee method stays in the request until ClosePayLater or Confirm restores
        /// _originalFeeMethod.
        /// </summary>
        private void LaunchPayLater()
        {
            // The current tip and the pay-later fee method are written into the request before it
            // is serialized, so the QR payload carries them. SetTotal then shows totals under that
            // fee. A business without a pay-later fee method keeps the request's own one.
            _walletPayRequest.Tip = AddedTip;
            _walletPayRequest.FeeMethod = _businessEntity?.FeeMethods.FirstOrDefault(c => c.PaymentMethod == PaymentMethodTypes.PayLater) ?? _walletPayRequest.FeeMethod;

            SetTotal();

            string encodedData = HttpUtility.UrlEncode(Utils.Compress(Newtonsoft.Json.JsonConvert.SerializeObject(_walletPayRequest)));
            // This link is built on the service base URL, and its code is drawn at 450 pixels
            // instead of 350.
            string QRCodeData = $"{Utils.GetServiceUrl()}/home/paylater?data={encodedData}";

            if (PayLaterQRCode == null)
            {
                PayLaterQRCode = new ZXingBarcodeImageView
                {
                    BarcodeFormat = ZXing.BarcodeFormat.QR_CODE,
                    BarcodeOptions = new QrCodeEncodingOptions
                    {
                        Height = 450,
                        Width = 450
                    },
                    BarcodeValue = QRCodeData,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand

                };
            }
            else
            {
                PayLaterQRCode.BarcodeValue = QRCodeData;
            }

            PayLaterQRCode.WidthRequest = 450;
            PayLaterQRCode.HeightRequest = 450;

            ShowPayLaterQRCode = true;
        }

        /// <summary>
        /// Recomputes SubTotal from spend minus the discount rows, then sets the tip from
        /// _originalTotal so the percentage never includes tip or fees. A non-numeric argument
        /// gives a zero tip with Pct0 selected.
        /// </summary>
        private void SetTip(string percent)
        {
            decimal spend = _walletPayRequest.Visit.Spend;
            // Discount rows hold negative TotalPrice values, so negating them gives the total
            // discount, order-level rows included; with no discount rows the sum is 0.
            decimal discount = ServiceItems.Where(b => b.Discount == true)?.Sum(c => c.TotalPrice * -1) ?? 0M;

            SubTotal = spend - discount;
            Pct0 = Pct5 = Pct10 = Pct15 = Pct20 = Pct25 = false;

            // The parsed double is matched exactly against the cases, so "15" and "15.0" both
            // select 15%, while "12.5" falls through to the default case.
            if (double.TryParse(percent, out double tipPercentage))
            {
                switch (tipPercentage)
                {
                    case 0:
                        Pct0 = true;
                        _tip = 0;
                        break;
                    case 5:
                        Pct5 = true;
                        _tip = Math.Round(_originalTotal * (decimal)(5) / 100, 2);
                        break;
                    case 10:
                        Pct10 = true;
                        _tip = Math.Round(_originalTotal * (decimal)(10) / 100, 2);
                        break;
                    case 15:
                        Pct15 = true;
                        _tip = Math.Round(_originalTotal * (decimal)(15) / 100, 2);
                        break;
                    case 20:
                        Pct20 = true;
                        _tip = Math.Round(_originalTotal * (decimal)(20) / 100, 2);
                        break;
                    case 25:
                        Pct25 = true;
                        _tip = Math.Round(_originalTotal * (decimal)(25) / 100, 2);
                        break;
                    // Any other number keeps the previous _tip, while all percentage buttons stay
                    // cleared.
                    default:
                        break;
                }
            }
            else
            {
                Pct0 = true;
                _tip = 0;
            }

            AddedTip = _tip;
            // If the text differs, this raises TipChanged, which parses the same value back and
            // recomputes the totals again.
            TipAmount = _tip.ToString("0.00");

            Total = SubTotal + Tax + _tip;

            // SetTotal replaces the Total above with one that adds the fee when the request
            // includes fees.
            SetTotal();

            // Tells Confirm that the customer changed the visit on this screen.
            _dataChanged = true;
        }

        /// <summary>
        /// Handles a typed tip. Text that decimal.TryParse rejects under the current culture leaves
        /// the tip, totals and change flag as they were.
        /// </summary>
        private void TipChanged()
        {
            decimal spend = _walletPayRequest.Visit.Spend;
            decimal discount = ServiceItems.Where(b => b.Discount == true)?.Sum(c => c.TotalPrice * -1) ?? 0M;

            SubTotal = spend - discount;

            if (decimal.TryParse(TipAmount, out decimal tip))
            {
                _tip = tip;
                AddedTip = _tip;
                Total = SubTotal + Tax + _tip;

                SetTotal();

                _dataChanged = true;
            }
        }

        /// <summary>
        /// Restores the original fee method, which undoes any pay-later switch, and writes the
        /// chosen tip into the visit before posting. A response replaces the local visit with the
        /// server's and opens the status panel. A null response only hides the loading indicator.
        /// Errors are logged and shown when internet access is present; otherwise an offline alert
        /// is shown.
        /// </summary>
        private async void Confirm()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();

                _walletPayRequest.FeeMethod = _originalFeeMethod;
                _walletPayRequest.Visit.Tip = AddedTip;

                // Uses the token that OnNavigatedTo stores in LocalSettings.DeviceInfo.
                ConfirmVisitResponse confirmVisitResponse = await ServiceClient.PostAsync<ConfirmVisitRequest, ConfirmVisitResponse>(MethodOperations.Confirm, "Post", "{0}/Customer/ConfirmVisitResponse", new ConfirmVisitRequest { DataChanged = _dataChanged, Visit = _walletPayRequest.Visit }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();

                if (confirmVisitResponse != null)
                {
                    _walletPayRequest.Visit = confirmVisitResponse.Visit;

                    TerminalMessage = AppMessages.PleaseWait;

                    ShowStatus = true;
                }
            }
            catch (System.Exception ex)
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

        private void CloseStatus()
        {
            ShowStatus = false;
        }

        /// <summary>
        /// Restores the delivered fee method and recomputes Fees and Total so the screen again
        /// shows the normal fee.
        /// </summary>
        private void ClosePayLater()
        {
            _walletPayRequest.FeeMethod = _originalFeeMethod;
            SetTotal();

            ShowPayLaterQRCode = false;
        }

        private void ClosePayLoyalty()
        {
            ShowQRCode = false;
        }

        /// <summary>
        /// Sends any pending SMS receipt first and then the email receipt, one after the other,
        /// before closing the panels. Each send returns early when its field is blank.
        /// </summary>
        private async void CloseReceiptOptions()
        {
            if (!string.IsNullOrWhiteSpace(MobileNumbers))
            {
                await SendSMSReceipt();
            }

            if (!string.IsNullOrWhiteSpace(EmailIds))
            {
                await SendEmailReceipt();
            }

            ShowReceiptOptions = false;
            ShowVisit = false;
        }

        /// <summary>
        /// CanNavigate is false while the receipt is sent, which disables every command until it
        /// finishes.
        /// </summary>
        private async void SMSReceipt()
        {
            CanNavigate = false;

            await SendSMSReceipt();

            CanNavigate = true;
        }

        /// <summary>
        /// Numbers are split on commas and passed exactly as typed, including any surrounding
        /// spaces. On a non-null response the field is cleared and the receipt, status and visit
        /// panels close; on a null response nothing changes after the loading indicator hides.
        /// </summary>
        private async Task SendSMSReceipt()
        {
            try
            {
                if (String.IsNullOrWhiteSpace(MobileNumbers))
                {
                    return;
                }

                UserDialogs.Instance.ShowLoading();
                // Company and country come from the POSData loaded in OnNavigatedTo, and the visit
                // id comes from the current request.
                SendSMSResponse response = await ServiceClient.PostAsync<SendSMSRequest, SendSMSResponse>(MethodOperations.Send, "Post", "{0}/Customer/SMSInvoice", new SendSMSRequest
                {
                    BusinessId = _walletPayRequest.BusinessId,
                    CompanyName = _posData.CompanyName,
                    CountryCode = _posData.CountryCode,
                    CustomerId = _walletPayRequest.Visit.CustomerId,
                    MobileNumbers = MobileNumbers.Split(',').ToList(),
                    VisitId = _walletPayRequest.Visit.Id

                }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();

                if (response != null)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.SMSSent, AppResources.StringInfo, AppResources.StringOK);

                    MobileNumbers = String.Empty;
                    ShowReceiptOptions = false;
                    ShowStatus = false;
                    ShowVisit = false;
                }
            }
            catch (System.Exception ex)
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
        /// Mirrors SMSReceipt: the commands are disabled while the email is sent.
        /// </summary>
        private async void EmailReceipt()
        {
            CanNavigate = false;

            await SendEmailReceipt();

            CanNavigate = true;
        }

        /// <summary>
        /// Same flow as SendSMSReceipt, but it sends comma-split addresses and a one-element list
        /// holding the current visit's id.
        /// </summary>
        private async Task SendEmailReceipt()
        {
            try
            {
                if (String.IsNullOrWhiteSpace(EmailIds))
                {
                    return;
                }

                UserDialogs.Instance.ShowLoading();
                SendEmailResponse response = await ServiceClient.PostAsync<SendEmailRequest, SendEmailResponse>(MethodOperations.Send, "Post", "{0}/Customer/EmailReceipt", new SendEmailRequest
                {
                    BusinessId = _walletPayRequest.BusinessId,
                    CompanyName = _posData.CompanyName,
                    EmailIds = EmailIds.Split(',').ToList(),
                    VisitIds = new List<string> { _walletPayRequest.Visit.Id }

                }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();

                if (response != null)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.EmailSent, AppResources.StringInfo, AppResources.StringOK);

                    EmailIds = String.Empty;
                    ShowReceiptOptions = false;
                    ShowStatus = false;
                    ShowVisit = false;
                }
            }
            catch (System.Exception ex)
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
        #endregion
    }
}
