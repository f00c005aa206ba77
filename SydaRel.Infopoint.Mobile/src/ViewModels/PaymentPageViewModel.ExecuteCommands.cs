/*
 * Sends a payment receipt or invoice by email and a payment notice by SMS through the service
 * client, and applies a pay-now payment result to the page. Both send methods return early when
 * there are no recipients, when that channel was already sent successfully, or during a visit
 * edit. Each shows a loading indicator around its POST and sets CanNavigate back to true in
 * finally. ExecuteApplyPayNow acts only when the payment includes the visit with this page's
 * booking reference; it then refreshes the App configuration and LocalSettings caches before
 * updating the pay-now display state.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Controls;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.Services;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public partial class PaymentPageViewModel : ViewModelBase
    {
        #region Event Handlers
        protected async Task ExecuteSendEmailCommand()
        {
            try
            {
                // An early return still runs the finally block, so CanNavigate ends up true even
                // when nothing is sent.
                if (string.IsNullOrWhiteSpace(EmailIds) || _emailSent || _isVisitEdit)
                    return;

                UserDialogs.Instance.ShowLoading();

                // The invoice route is used only when the branch country is "IN" and SendInvoice
                // is set, so country "IN" with SendInvoice false still posts to EmailReceipt. With
                // Mask set, recipients come from Pass rather than the typed EmailIds. Splitting on
                // commas does not trim, so "a, b" gives "a" and " b".
                var response = await ServiceClient.PostAsync<SendEmailRequest, SendEmailResponse>(MethodOperations.Generic,
                       HttpMethods.Post,
                        App.Branch.Country == "IN" && SendInvoice ? "{0}/Customer/EmailInvoice" : "{0}/Customer/EmailReceipt",
                        new SendEmailRequest
                        {
                            BusinessId = App.BusinessEntityConfiguration.Id,
                            CompanyName = App.BusinessEntityConfiguration.CompanyName,
                            CustomerName = CustomerName,
                            EmailIds = Mask ? Pass?.EmailId.Split(',').ToList() : EmailIds?.Split(',').ToList(),
                            Address = CustomerAddress,
                            ServiceUrl = Utils.GetServiceUrl(),
                            VisitIds = new List<string> { _visit.Id }
                        },
                        LocalSettings.DeviceInfo.Token
                );

                UserDialogs.Instance.HideLoading();

                // Any non-null response counts as success, and the flag blocks later resends from
                // this page.
                if (response != null)
                {
                    _emailSent = true;
                    await UserDialogs.Instance.AlertAsync(AppMessages.EmailSent, AppResources.StringInfo, AppResources.StringOK);
                }
            }
            catch (Exception exception)
            {
                // The indicator is hidden first so it does not stay over the error dialog.
                UserDialogs.Instance.HideLoading();

                // When online, the exception is reported to App Center Crashes and its raw message
                // is shown. Otherwise only the generic offline alert appears.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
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

        protected async Task ExecuteSendSmsCommand()
        {
            try
            {
                // Navigation is blocked for the whole send, and finally restores it even on the
                // early return below.
                CanNavigate = false;

                if (string.IsNullOrWhiteSpace(MobileNumbers) || _smsSent || _isVisitEdit)
                    return;

                UserDialogs.Instance.ShowLoading();

                var response = await ServiceClient.PostAsync<SendSMSRequest, SendSMSResponse>(MethodOperations.Generic, HttpMethods.Post,
                        "{0}/Customer/SendSMS",
                        new SendSMSRequest
                        {
                            BusinessId = App.BusinessEntityConfiguration.Id,
                            CompanyName = App.BusinessEntityConfiguration.CompanyName,
                            CustomerName = CustomerName,
                            MobileNumbers = Mask ? (Pass?.MobileNumber?.Split(',')).ToList() : MobileNumbers?.Split(',').ToList(),
                            ServiceUrl = Utils.GetServiceUrl(),
                            VisitId = _visit.Id
                        },
                        LocalSettings.DeviceInfo.Token
                );

                // A non-empty Message ends the method without an alert and without setting
                // _smsSent, so the user can send again.
                if (response != null && !string.IsNullOrWhiteSpace(response.Message))
                {
                    UserDialogs.Instance.HideLoading();
                    return;
                }

                // A null response or a null Success counts as not sent.
                if (response?.Success ?? false)
                {
                    _smsSent = true;
                    await UserDialogs.Instance.AlertAsync(AppMessages.SmsSent, AppResources.StringInfo, AppResources.StringOK);
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception exception)
            {

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
                    await UserDialogs.Instance.AlertAsync(exception.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }

                // Here the indicator is hidden only after the user dismisses the alert.
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                CanNavigate = true;
            }

        }
        #endregion

        #region Service Methods

        protected void ExecuteApplyPayNow(CustomerPaymentResponse payment)
        {
            // The comparison with true treats a null payment or null Visits as no match, which
            // makes the method do nothing.
            if (payment?.Visits?.Any(c => c.BookingRef == _bookingRef) == true)
            {
                App.BusinessEntityConfiguration = payment.BusinessEntity;
                // The branch is looked up again by its current BranchId in the new configuration,
                // so App.Branch stays tied to the configuration just assigned.
                App.Branch = App.BusinessEntityConfiguration.GetBranch(App.Branch.BranchId);

                if (payment.Reservations != null)
                {
                    LocalSettings.Reservations = payment.Reservations.ToList();
                }

                if (payment.Stats != null)
                {
                    LocalSettings.Stats = payment.Stats ?? new BranchStats();
                }

                if (payment.CheckIns != null)
                {
                    // The cache is cleared before it is refilled, so an empty non-null list leaves
                    // it empty. TryAdd keyed by Id keeps the first check-in when Ids repeat.
                    LocalSettings.CheckIns.Clear();

                    if (payment.CheckIns?.Any() == true)
                    {
                        foreach (var c in payment.CheckIns)
                        {
                            LocalSettings.CheckIns.TryAdd(c.Id, c);
                        }
                    }
                }

                if (payment.Pass != null)
                {
                    Pass = new CustomerViewModel(payment.Pass, false);
                }

                // The sum covers every visit in the payment, not only the matching booking. For
                // example, 12.5 and 7.5 give 20, formatted with "C2" in the current culture.
                PayNowText = string.Format(AppMessages.ReceivedPayNow, payment.Visits.Sum(c => c.PaidAmount).ToString("C2"));
                PayNowReceived = true;
                ProcessingPayNow = true;
            }
        }

        #endregion
    }
}
