/*
 * Backs a popup that takes an email address and then either asks the server to email an expense
 * report or hands the address back to the profit-and-loss page. OnNavigatedTo copies the report
 * filters from the opening page into fields. SendEmail later reads those fields and the bound
 * EmailId to build either the request or the return parameters. Both commands are gated on
 * CanNavigate, which each action clears while it runs so that repeated taps do nothing.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;

namespace SydaRel.Infopoint.Mobile.ViewModels.Reports
{
    public class EmailPopupPageViewModel : ViewModels.Base.ViewModelBase
    {
        #region Members

        private string _emailId;
        private string _branchId;
        /// <summary>
        /// These report filters keep their default values until OnNavigatedTo runs, and only
        /// SendEmail reads them.
        /// </summary>
        public bool _isDetailed;
        public bool _isAdminBranchSelected;
        public bool _fromReportProfitAndLoss;
        public DateTime _startDate;
        public DateTime _endDate;

        #endregion

        #region Commands

        public DelegateCommand CommandEmail { get; private set; }
        public DelegateCommand CommandClose { get; private set; }

        #endregion

        #region Constructor

        public EmailPopupPageViewModel(INavigationService navigationService,
            IServiceClient serviceClient,
            IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            CommandEmail = new DelegateCommand(SendEmail).ObservesCanExecute(() => CanNavigate);
            CommandClose = new DelegateCommand(Close).ObservesCanExecute(() => CanNavigate);
        }

        #endregion

        #region Event Handlers

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // A key the caller did not pass yields the type's default, so a missing flag becomes
            // false and a missing StartDate or EndDate becomes an unset DateTime.
            _isDetailed = parameters.GetValue<bool>("IsDetailed");
            _isAdminBranchSelected = parameters.GetValue<bool>("IsAdminBranchSelected");
            _branchId = parameters.GetValue<string>("BranchId");
            _startDate = parameters.GetValue<DateTime>("StartDate");
            _endDate = parameters.GetValue<DateTime>("EndDate");
            _fromReportProfitAndLoss = parameters.GetValue<bool>("FromReportProfitAndLoss");

            base.OnNavigatedTo(parameters);
        }

        #endregion

        #region Methods

        private async void SendEmail()
        {
            try
            {
                // This is cleared before the blank-address check, and the finally block turns it
                // back on even when an empty address returns early.
                CanNavigate = false;

                if (string.IsNullOrWhiteSpace(EmailId))
                {
                    return;
                }

                // The spinner is shown for both paths. The profit-and-loss path never hides it
                // directly and relies on the finally block.
                UserDialogs.Instance.ShowLoading();
                // When the popup was opened from profit and loss, no request is made here. The
                // address goes back to the opening page with two flags, so that page does the
                // sending.
                if (!_fromReportProfitAndLoss)
                {
                    // The recipient list holds only the one typed address. The other fields are
                    // the filters captured in OnNavigatedTo, and the business values come from the
                    // app-wide configuration.
                    var apiRequest = await ServiceClient.PostAsync<SendEmailRequest, SendEmailResponse>(
                            MethodOperations.Post,
                            "Post",
                            "{0}/Reports/EmailExpense",
                            new SendEmailRequest
                            {
                                BusinessId = App.BusinessEntityConfiguration.Id,
                                CompanyName = App.BusinessEntityConfiguration.CompanyName,
                                EmailIds = new List<string>() { EmailId },
                                IsDetailed = _isDetailed,
                                BranchId = _branchId,
                                StartDate = _startDate,
                                EndDate = _endDate,
                                IsAdmin = _isAdminBranchSelected
                            },
                            LocalSettings.DeviceInfo.Token,
                            string.Empty);

                    UserDialogs.Instance.HideLoading();
                    // A null or unsuccessful response only closes the spinner, so the user sees no
                    // message at all.
                    if (apiRequest != null && apiRequest.Success)
                    {
                        await UserDialogs.Instance.AlertAsync(
                            AppMessages.EmailSent,
                            AppResources.StringInfo,
                            AppResources.StringOK);
                    }
                }
                else
                {
                    await NavigationService.GoBackAsync(
                    new NavigationParameters
                    {
                        { "EmailId", EmailId },
                        { "SendEmail", true },
                        { "BackToProfitandLoss", true }
                    });
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();

                // With a connection, the exception is reported to App Center and its message is
                // shown. Without one, only the offline notice appears and nothing is tracked.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(
                        AppMessages.ErrorNoInternetAccess,
                        AppResources.StringOffline,
                        AppResources.StringOK);
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
            }
        }

        private async void Close()
        {
            CanNavigate = false;
            // This clears every popup on the stack, not just this one, and passes no parameters
            // back, so the opening page receives no EmailId.
            await NavigationService.ClearPopupStackAsync();
            CanNavigate = true;
        }

        #endregion

        /// <summary>
        /// This is bound to the entry field. A null or whitespace value makes SendEmail do nothing.
        /// </summary>
        public string EmailId
        {
            get => _emailId;
            set => SetProperty(ref _emailId, value);
        }
    }
}
