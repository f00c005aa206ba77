/*
 * Sends a finished visit's invoice to the customer in two ways. SendSMSInvoice validates the phone
 * number and posts a request to the Customer/SMSInvoice service. After one successful send it sets
 * _smsSent, which blocks further sends from this view model. ShareDetails builds a plain-text
 * message with the total, loyalty points and a link to the invoice or receipt page, then opens the
 * platform share sheet. Both methods show a loading overlay and report failures in alert dialogs.
 * ShareDetails also clears CanNavigate for its whole run.
 */
using Acr.UserDialogs;
using Acr.UserDialogs.Infrastructure;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public partial class PaymentPageViewModel : ViewModelBase
    {
        private async Task SendSMSInvoice()
        {
            try
            {
                // Returns silently in any of these cases: the number is invalid, MobileNumbers is
                // blank, an SMS was already sent, or the visit is being edited. Validation checks
                // Pass.MobileNumber when Mask is set and the typed MobileNumbers otherwise, but
                // MobileNumbers must be non-blank in both modes.
                if (!await IsMobileNumberValid(Mask ? Pass?.MobileNumber : MobileNumbers, true)
                    || string.IsNullOrWhiteSpace(MobileNumbers)
                    || _smsSent
                    || _isVisitEdit)
                {
                    return;
                }

                UserDialogs.Instance.ShowLoading();

                var sendSMSRequest = new SendSMSRequest();
                sendSMSRequest.BusinessId = ((StorageBase)App.BusinessEntityConfiguration).Id;
                sendSMSRequest.CompanyName = App.BusinessEntityConfiguration.CompanyName;
                sendSMSRequest.CountryCode = App.Branch.CountryCode;
                sendSMSRequest.CustomerId = Pass?.CustomerId ?? string.Empty;
                sendSMSRequest.CustomerName = CustomerName;
                sendSMSRequest.Address = CustomerAddress;
                // Comma-separated numbers become one list entry each, so "5551234,5559876" yields
                // two recipients; the masked mode takes the list from the pass instead of the
                // typed text.
                sendSMSRequest.MobileNumbers = !Mask
                    ? MobileNumbers.Split(',').ToList()
                    : Pass?.MobileNumber.Split(',').ToList();
                sendSMSRequest.ServiceUrl = Utils.GetServiceUrl();
                sendSMSRequest.VisitId = ((StorageBase)_visit).Id;
                sendSMSRequest.SendInvoice = SendInvoice;

                // Posts with the device token; the response body itself is not inspected beyond
                // being non-null.
                var result = await ServiceClient.PostAsync<SendSMSRequest, SendSMSResponse>(
                    MethodOperations.Post,
                    "Post",
                    "{0}/Customer/SMSInvoice",
                    sendSMSRequest,
                    LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();
                // A null result shows no confirmation and leaves _smsSent false, so the user can
                // try again.
                if (result != null)
                {
                    _smsSent = true;
                    await UserDialogs.Instance.AlertAsync(AppMessages.SMSSent, AppResources.StringInfo, AppResources.StringOK);
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                // With internet access, the exception is reported to App Center and its raw
                // message is shown; without it, the generic offline alert replaces the error.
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
        /// Declared async void so it can run as a fire-and-forget handler; the outer finally always
        /// hides the overlay and restores CanNavigate, even when the inner catch has already shown
        /// an alert.
        /// </summary>
        private async void ShareDetails()
        {
            CanNavigate = false;
            UserDialogs.Instance.ShowLoading();
            try
            {
                try
                {
                    var stringBuilder = new StringBuilder();
                    // Greeting name fallback: the page's CustomerName first, then the visit's own
                    // name only for non-business visits, otherwise the generic customer label; for
                    // a business visit with no CustomerName, the label is used even if
                    // _visit.CustomerName is set.
                    string text = !string.IsNullOrWhiteSpace(CustomerName)
                        ? CustomerName
                        : (!_visit.IsBusiness && !string.IsNullOrEmpty(_visit.CustomerName) ? _visit.CustomerName : AppResources.StringCustomer);
                    stringBuilder.Append(AppResources.StringDear + " " + text + ",");
                    stringBuilder.AppendLine("");
                    stringBuilder.AppendLine("");
                    stringBuilder.AppendLine(string.Format(AppResources.StringShareThankYou, App.BusinessEntityConfiguration.CompanyName));
                    stringBuilder.AppendLine("");
                    // C2 formats with the current culture, so 12.5 shows as "$12.50" under en-US.
                    stringBuilder.AppendLine($"{AppResources.StringTotal}: {PaymentAmount:C2}");
                    // Each points line appears only when positive; earned points are base plus
                    // bonus, so 10 base and 5 bonus print 15.
                    if (_visit.BasePoints + _visit.BonusPoints > 0m)
                    {
                        stringBuilder.AppendLine($"{AppResources.StringPointsEarned}: {_visit.BasePoints + _visit.BonusPoints}");
                    }

                    if (_visit.PointsRedeemed > 0m)
                    {
                        stringBuilder.AppendLine($"{AppResources.StringPointsRedeemed}: {_visit.PointsRedeemed}");
                    }

                    if (Pass != null && Pass.Points > 0m)
                    {
                        stringBuilder.AppendLine($"{AppResources.StringPointsAvailable}: {Pass.Points}");
                    }

                    stringBuilder.AppendLine("");
                    // Branches with country "IN" get the invoice page with culture en-IN; all
                    // others get the receipt page with en-US. Both links carry the business,
                    // customer and visit ids as bid, cid and vid.
                    if (App.Branch.Country == "IN")
                    {
                        stringBuilder.AppendLine(AppResources.StringShareClick + " " + AppResources.StringInvoice);
                        stringBuilder.AppendLine(Utils.GetServiceUrl() + "/home/invoice?culture=en-IN&bid=" + ((StorageBase)App.BusinessEntityConfiguration).Id + "&cid=" + _visit.CustomerId + "&vid=" + ((StorageBase)_visit).Id);
                    }
                    else
                    {
                        stringBuilder.AppendLine(AppResources.StringShareClick + " " + AppResources.StringReceipt);
                        stringBuilder.AppendLine(Utils.GetServiceUrl() + "/home/receipt?culture=en-US&bid=" + ((StorageBase)App.BusinessEntityConfiguration).Id + "&cid=" + _visit.CustomerId + "&vid=" + ((StorageBase)_visit).Id);
                    }

                    stringBuilder.AppendLine("");
                    var shareTextRequest = new ShareTextRequest
                    {
                        Title = AppResources.StringShareItem,
                        Subject = AppResources.StringReceipt,
                        Text = stringBuilder.ToString()
                    };
                    await Share.RequestAsync(shareTextRequest);
                }
                catch (Exception ex)
                {
                    // Hides the overlay before the alert so the dialog is not covered by it.
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync("Unable to share the details. Please try again. " + ex.Message, AppResources.StringError, AppResources.StringOK);
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
            }
        }
    }
}
