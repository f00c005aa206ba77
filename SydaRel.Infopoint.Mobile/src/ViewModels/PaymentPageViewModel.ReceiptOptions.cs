/*
 * Handles the payment page's follow-up work: it saves an anonymous customer with a geocoded
 * address, attaches vehicle details to a pass, builds wallet-pay QR codes, sends receipts, sets
 * tips and drives a cash drawer. The server calls follow a shared pattern. CanNavigate is cleared
 * while the work runs, either inside the method or by its wrapper, and restored afterwards. On
 * failure, the error is tracked and its message shown when the device has internet access;
 * otherwise an offline alert is shown. Both QR views encode a URL whose data parameter comes from
 * GetWalletPayRequest, and tip changes always end in SetTotals.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.GoogleMaps;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Service.WhatsApp;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Interfaces;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Plugin.Fingerprint;
using Prism;
using Prism.Commands;
using Prism.Navigation;
using SignaturePad.Forms;
using StarIoWrapper;
using ZalvoVel.iOS;
using PeripheralChannel = ZalvoVel.iOS.SCBPeripheralChannel;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Core;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode;
using static SydaRel.Infopoint.Mobile.ViewModels.Base.ViewModelBase;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public partial class PaymentPageViewModel : Base.ViewModelBase
    {
        #region Methods

        /// <summary>
        /// Geocodes CustomerAddress if one is entered, then posts the customer, address and
        /// optional vehicle to the server. If the geocode status is not ok, it shows an alert and
        /// returns without posting anything. A blank address is still posted, with empty parts and
        /// a latitude and longitude of 0.
        /// </summary>
        private async Task SaveCustomer()
        {
            try
            {
                // Navigation stays blocked until the finally block, so it is restored on every
                // path, including the early return after an invalid address.
                CanNavigate = false;
                AddressDetails addressDetails = new AddressDetails();
                UserDialogs.Instance.ShowLoading();
                var locality = string.Empty;
                var county = string.Empty;
                var state = string.Empty;
                var country = string.Empty;
                var zipcode = string.Empty;
                var streetNumber = string.Empty;
                var route = string.Empty;
                double lat = 0;
                double lng = 0;

                if (!string.IsNullOrWhiteSpace(CustomerAddress))
                {
                    GeocodeResult geocodeResult = await GoogleMapsHelper.GeocodeAddress(App.AppConfiguration.ServiceConfig.GoogleMapsApiGeocodeURL, CustomerAddress);
                    // The status is lowercased before comparing, so "OK" and "ok" both pass; a
                    // null result or null status counts as a failure.
                    if (geocodeResult?.Status?.ToLower() == "ok")
                    {
                        // Only the first geocode result is read. Each component lookup takes the
                        // first component carrying the wanted type, and falls back to an empty
                        // string when its name is null.
                        if (geocodeResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("street_number"))
                        {
                            var streetNumberAddress = geocodeResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("street_number"));
                            if (streetNumberAddress != null)
                            {
                                streetNumber = streetNumberAddress.LongName ?? string.Empty;
                            }
                        }
                        if (geocodeResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("route"))
                        {
                            var streetAdress = geocodeResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("route"));
                            if (streetAdress != null)
                            {
                                route = streetAdress.LongName ?? string.Empty;
                            }
                        }
                        if (geocodeResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("locality"))
                        {
                            var city = geocodeResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("locality"));
                            if (city != null)
                            {
                                locality = city.LongName ?? string.Empty;
                            }
                        }
                        if (geocodeResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("administrative_area_level_1"))
                        {
                            var cityDistrict = geocodeResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("administrative_area_level_1"));
                            if (cityDistrict != null)
                            {
                                state = cityDistrict.LongName ?? string.Empty;
                            }
                        }
                        if (geocodeResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("administrative_area_level_2"))
                        {
                            var cityDistrict = geocodeResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("administrative_area_level_2"));
                            if (cityDistrict != null)
                            {
                                county = cityDistrict.LongName ?? string.Empty;
                            }
                        }
                        if (geocodeResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("country"))
                        {
                            var countryRegion = geocodeResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("country"));
                            if (countryRegion != null)
                            {
                                // Country takes the ShortName while every other part takes the
                                // LongName.
                                country = countryRegion.ShortName ?? string.Empty;
                            }
                        }
                        if (geocodeResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("postal_code"))
                        {
                            var zipCode = geocodeResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("postal_code"));
                            if (zipCode != null)
                            {
                                zipcode = zipCode.LongName ?? string.Empty;
                            }
                        }

                        lat = geocodeResult.Results[0].Geometry.Location.Lat;
                        lng = geocodeResult.Results[0].Geometry.Location.Lng;
                    }
                    else
                    {
                        // The loading dialog must be hidden before the alert, because the return
                        // skips the HideLoading that follows a successful post.
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(AppMessages.InvalidAddress, AppResources.StringError, AppResources.StringOK);
                        return;
                    }
                }
                addressDetails.HomeLocation = CustomerAddress;
                // Trim removes the separating space when one part is missing: street number "12"
                // with an empty route gives "12", and two empty parts give "".
                addressDetails.Address = $"{streetNumber} {route}".Trim();
                addressDetails.City = locality;
                addressDetails.Country = country;
                addressDetails.County = county;
                addressDetails.Latitude = lat;
                // City and Locality are both filled from the same locality component.
                addressDetails.Locality = locality;
                addressDetails.Longitude = lng;
                addressDetails.State = state;
                addressDetails.ZipCode = zipcode;

                // EnterpriseId is a fixed value, and vehicle details are sent only when
                // IsNormalCheckoutAndAutomobile is true.
                AnonymousCustomerResponse response = await ServiceClient.PostAsync<AnonymousCustomerRequest, AnonymousCustomerResponse>(MethodOperations.Put, "Post", "{0}/Customer/SaveAnonymousCustomer", new AnonymousCustomerRequest
                {
                    CustomerVisit = _visit,
                    EmailId = EmailIds?.Trim() ?? string.Empty,
                    CustomerName = CustomerName?.Trim() ?? string.Empty,
                    MobileNumber = MobileNumbers?.Trim() ?? string.Empty,
                    AddressDetails = addressDetails,
                    VehicleDetail = IsNormalCheckoutAndAutomobile ? FillVehicleDetails() : null,
                    EnterpriseId = "XUVI"
                }, LocalSettings.DeviceInfo.Token);
                UserDialogs.Instance.HideLoading();

                if (response != null)
                {
                    // The server's business entity replaces the app-wide configuration, which
                    // later reads such as GetWalletPayRequest depend on; a null response leaves
                    // the current configuration in place.
                    App.BusinessEntityConfiguration = response.BusinessEntity;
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
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Returns true when there is no vehicle to save, false when the call throws, and otherwise
        /// the server's answer.
        /// </summary>
        private async Task<bool> SaveVehicleToCustomerPass()
        {
            CanNavigate = false;
            VehicleDetails vehicleDetail = FillVehicleDetails();
            // This early exit is outside the try, so CanNavigate has to be restored by hand here.
            if (vehicleDetail == null)
            {
                CanNavigate = true;
                return true;
            }

            bool response = false;

            try
            {
                response = await ServiceClient.PostAsync<AddVehicleRequest, bool>(MethodOperations.Put, "Post", "{0}/Customer/SaveVehicleOnCheckout", new AddVehicleRequest
                {
                    IsAutomobile = App.BusinessEntityConfiguration.Category == BusinessCategories.Venue,
                    VisitId = _visit?.Id,
                    PassId = Pass?.Id,
                    VehicleDetail = vehicleDetail
                }, LocalSettings.DeviceInfo.Token);
            }
            catch (Exception ex)
            {
                // This call shows no loading dialog itself, so hiding it here only clears one a
                // caller may have left open.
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
                CanNavigate = true;
            }

            return response;
        }

        /// <summary>
        /// Toggles the QR display and hides the keypad and the terminal view on every call. The URL
        /// is rebuilt only when the code is about to be shown, so hiding it keeps the old value.
        /// </summary>
        private void DisplayQRCode()
        {
            ShowKeypad = PayTerminal = false;

            if (!ShowQRCode)
            {
                string url = "https://wallet-pay.example/wallet/pay?data=" + GetQRCodePayload();

                // The view is created once and reused; later calls only swap its barcode value.
                if (QRCode == null)
                {
                    QRCode = new ZXingBarcodeImageView
                    {
                        BarcodeFormat = BarcodeFormat.QR_CODE,
                        BarcodeOptions = new QrCodeEncodingOptions { Height = 250, Width = 250 },
                        BarcodeValue = url,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand
                    };
                }
                else
                {
                    QRCode.BarcodeValue = url;
                }

                // The layout size is set to 450 on every show, while the view is created with 250
                // by 250 encoding options.
                QRCode.WidthRequest = 450;
                QRCode.HeightRequest = 450;
            }

            ShowQRCode = !ShowQRCode;
        }

        /// <summary>
        /// Unlike DisplayQRCode, this always refreshes QRCode1 and does not toggle any visibility
        /// flag. Its view is created with 450 by 450 encoding options.
        /// </summary>
        private void SetQRCode1()
        {
            string url = "https://wallet-pay.example/wallet/pay?data=" + GetQRCodePayload();

            if (QRCode1 == null)
            {
                QRCode1 = new ZXingBarcodeImageView
                {
                    BarcodeFormat = BarcodeFormat.QR_CODE,
                    BarcodeOptions = new QrCodeEncodingOptions { Height = 450, Width = 450 },
                    BarcodeValue = url,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
            }
            else
            {
                QRCode1.BarcodeValue = url;
            }

            QRCode1.WidthRequest = 450;
            QRCode1.HeightRequest = 450;
        }

        private string GetQRCodePayload()
        {
            var walletPayRequest = GetWalletPayRequest();
            // The request is serialized to JSON and passed through Utils.Compress. The result is
            // then URL-encoded so it can sit in the query string after "data=".
            return System.Web.HttpUtility.UrlEncode(Utils.Compress(Newtonsoft.Json.JsonConvert.SerializeObject(walletPayRequest)));
        }

        /// <summary>
        /// Collects the current payment state into one request for the QR payload. The comps and
        /// service item lists are copied with ToList, so the payload holds a snapshot of them.
        /// </summary>
        private WalletPayRequest GetWalletPayRequest()
        {
            // FeeMethod uses the visit's fee method when it is set. Otherwise it takes the first
            // configured method, in list order, that is Card, or PayLater when PayLater is true.
            // If neither kind is configured, the result is null.
            return new WalletPayRequest
            {
                AcceptPayLater = CanPayLater,
                BookingRef = _bookingRef,
                BusinessId = App.BusinessEntityConfiguration.Id,
                BranchId = App.Branch.BranchId,
                Comments = Comments,
                Comps = _orderComps.ToList(),
                Country = App.Branch.Country,
                Currency = App.BusinessEntityConfiguration.Currency.ToLower(),
                CustomerId = Pass?.CustomerId,
                FeeMethod = (_visit?.FeeMethod ?? App.BusinessEntityConfiguration.FeeMethods.FirstOrDefault(c => (PayLater && c.PaymentMethod == PaymentMethodTypes.PayLater) || c.PaymentMethod == PaymentMethodTypes.Card)),
                IncludeFees = FeesIncluded,
                MessagingId = App.Branch.MessagingId,
                Offers = GetCampaignOffers(),
                PaymentTotal = PaymentAmount,
                PointsRedemption = GetPointsToRedeem(),
                ServiceItems = _serviceItemList.ToList(),
                TaxFree = !TaxIncluded,
                TerminalId = Preferences.Get("TerminalId", string.Empty),
                Tip = Tip,
                UserId = LocalSettings.User.Id,
                Username = LocalSettings.User.UserName,
                Visit = _visit
            };
        }

        /// <summary>
        /// Builds invoice HTML and hands it to the platform print service inside a WebView. A
        /// missing Pass is replaced by an empty CustomerPass, so the invoice can still be built.
        /// </summary>
        private void PrintReceipt()
        {
            CanNavigate = false;
            var html = ProvisionalInvoiceHelper.InvoiceHtml(new InvoiceViewModel(App.BusinessEntityConfiguration, Pass ?? new CustomerPass(), _visit));
            DependencyService.Get<IPrintService>().Print(new WebView { Source = new HtmlWebViewSource { Html = html } });
            CanNavigate = true;
        }

        /// <summary>
        /// This async void wrapper blocks navigation only for the length of the send. Here and in
        /// the WhatsApp and email wrappers, CanNavigate is restored only if the awaited call
        /// returns normally.
        /// </summary>
        private async void SMSReceipt()
        {
            CanNavigate = false;
            await SendSMSInvoice();
            CanNavigate = true;
        }

        private async void WhatsappReceipt()
        {
            CanNavigate = false;
            await SendWhatsappReceipt();
            CanNavigate = true;
        }

        /// <summary>
        /// Sends the invoice for the current visit over WhatsApp. It relies on WhatsappReceipt to
        /// block and restore navigation.
        /// </summary>
        private async Task SendWhatsappReceipt()
        {
            try
            {
                // The number that is validated depends on Mask: when it is true, the pass's stored
                // number is checked instead of the typed one. Even then, MobileNumbers must be
                // non-blank, and nothing is sent while a visit is being edited.
                if (!await IsMobileNumberValid(Mask ? Pass?.MobileNumber : MobileNumbers, true) || string.IsNullOrWhiteSpace(MobileNumbers) || _isVisitEdit)
                {
                    return;
                }

                UserDialogs.Instance.ShowLoading();

                bool result = await ServiceClient.PostAsync<WhatsAppReceiptRequest, bool>(MethodOperations.Put, "Post", "{0}/Customer/WhatsAppInvoice", new WhatsAppReceiptRequest
                {
                    BusinessId = App.BusinessEntityConfiguration.Id,
                    CompanyName = App.BusinessEntityConfiguration.CompanyName,
                    CountryCode = App.Branch.CountryCode,
                    CustomerId = Pass?.CustomerId ?? string.Empty,
                    CustomerName = CustomerName,
                    MobileNumbers = MobileNumbers.Split(',').ToList(),
                    ServiceUrl = Utils.GetServiceUrl(),
                    VisitId = _visit.Id
                }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();
                // Only a true result is confirmed to the user; a false result hides the loading
                // dialog and shows nothing.
                if (result)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.MessageSent, AppResources.StringInfo, AppResources.StringOK);
                }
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

        private async void EmailReceipt()
        {
            CanNavigate = false;
            await ExecuteSendEmailCommand();
            CanNavigate = true;
        }

        /// <summary>
        /// Applies a typed tip only if it parses as a decimal. Unparsable text leaves Tip and the
        /// totals unchanged.
        /// </summary>
        private void TipChanged()
        {
            if (decimal.TryParse(TipAmount, out decimal tip))
            {
                Tip = tip;
                SetTotals();
            }
        }

        /// <summary>
        /// Sets one percentage flag and computes the tip from the gross amount, rounded to 2
        /// places. For example, Total 100, Discount 10 and Tax 5 give a gross of 95, and "15" gives
        /// a tip of 14.25.
        /// </summary>
        private void SetTip(string percent)
        {
            var grossAmount = Total - Discount + Tax;

            // All flags are cleared first, so at most one is set afterwards.
            Pct0 = Pct5 = Pct10 = Pct15 = Pct20 = Pct25 = false;

            if (double.TryParse(percent, out double result))
            {
                switch (result)
                {
                    case 0:
                        Pct0 = true;
                        Tip = Decimal.Zero;
                        break;
                    case 5:
                        Pct5 = true;
                        Tip = Math.Round(grossAmount * .05m, 2);
                        break;
                    case 10:
                        Pct10 = true;
                        Tip = Math.Round(grossAmount * .10m, 2);
                        break;
                    case 15:
                        Pct15 = true;
                        Tip = Math.Round(grossAmount * .15m, 2);
                        break;
                    case 20:
                        Pct20 = true;
                        Tip = Math.Round(grossAmount * .20m, 2);
                        break;
                    case 25:
                        Pct25 = true;
                        Tip = Math.Round(grossAmount * .25m, 2);
                        break;
                    // A number outside the listed percentages, such as "12", leaves every flag
                    // false and keeps the previous Tip.
                    default:
                        break;
                }
            }
            else
            {
                // Text that does not parse is treated as a zero tip.
                Pct0 = true;
                Tip = Decimal.Zero;
            }

            // The text field is rewritten from Tip in every case, so it always shows two decimals,
            // for example "14.25".
            TipAmount = Tip.ToString("0.00");
            SetTotals();
        }

        /// <summary>
        /// When the drawer is marked found and a port name is stored, the user is asked whether to
        /// disconnect. Answering no, or having no connected drawer, runs ConnectCashDrawer, which
        /// searches again when the state is 2.
        /// </summary>
        private async void SetupCashDrawer()
        {
            bool liveDisconnect = false;
            if (CashDrawerConnected == 2 && !string.IsNullOrWhiteSpace(LocalSettings.CashDrawer.PortName))
            {
                liveDisconnect = await UserDialogs.Instance.ConfirmAsync(AppMessages.DisconnectCashDrawer, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo);
            }

            if (liveDisconnect)
            {
                // The port is opened with a 10000 timeout. It is released, and the state reset,
                // whether or not the drawer reports that it is online.
                var printerPort = Port.GetPort(LocalSettings.CashDrawer.PortName, string.Empty, 10000);
                // The state is reset to 0 only when a port was actually obtained.
                if (printerPort != null)
                {
                    printerPort.BeginCheckedBlock();
                    Port.ReleasePort(printerPort);
                    CashDrawerConnected = 0;
                }
            }
            else
            {
                ConnectCashDrawer();
            }
        }

        /// <summary>
        /// Searches with the "BT:" port prefix and stores the first result as the cash drawer.
        /// CashDrawerConnected is 1 during the search, 2 when a port is found and 0 when none is
        /// found.
        /// </summary>
        private void ConnectCashDrawer()
        {
            // A state of 1 means a search is under way, so a second call returns without starting
            // another.
            if (CashDrawerConnected == 1)
            {
                return;
            }

            CashDrawerConnected = 1;
            var printers = Port.SearchPrinter("BT:");
            if (printers != null && printers.Any())
            {
                LocalSettings.CashDrawer = printers.First();
                CashDrawerConnected = 2;
            }
            else
            {
                CashDrawerConnected = 0;
            }
        }

        /// <summary>
        /// Builds the drawer-open command bytes for StarPRNT emulation on peripheral channel 1. It
        /// sends them to the stored cash drawer port with a 10000 timeout only if any bytes were
        /// produced. The result goes to OpenCashDrawerAction.
        /// </summary>
        private void OpenCashDrawer()
        {
            byte[] commands = StarPrintCommunicationService.CreateData(StarIoExtEmulation.StarPRNT, PeripheralChannel.No1);
            if (commands != null && commands.Any())
            {
                StarPrintCommunicationService.SendCommands(commands, LocalSettings.CashDrawer.PortName, string.Empty, 10000, new Action<Helpers.Result>(OpenCashDrawerAction));
            }
        }

        private void OpenCashDrawerAction(Helpers.Result result)
        {

        }

        #endregion
    }
}
