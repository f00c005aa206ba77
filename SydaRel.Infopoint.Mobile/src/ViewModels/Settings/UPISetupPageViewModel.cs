/*
 * Collects a UPI payee name and a UPI ID entered twice for the current branch, then posts them to
 * the payout UPI setup endpoint. Each text setter reruns IsDetailsFilled, which sets DetailsFilled
 * from presence, pattern and match checks. On a non-null response Save replaces
 * App.BusinessEntityConfiguration, reloads App.Branch from it by BranchId and copies that branch's
 * UPI into App.UPI.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using System.Text.RegularExpressions;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    public class UPISetupPageViewModel : ViewModelBase
    {
        bool _detailsFilled;
        /// <summary>
        /// Backs ShowSkip, which comes from the NavToHome navigation parameter.
        /// </summary>
        bool _navToHome;
        bool _isIndiaLocation;
        string _UPIPayeeName;
        string _upiId;
        string _reEnterUPIId;

        public DelegateCommand CommandSave { get; set; }        

        /// <summary>
        /// Needs at least three word characters, dots or hyphens, then "@", then at least three
        /// letters. There is no end anchor, so trailing text is accepted: "shop.one@okbank" and
        /// "abc@xyz1" both match, "ab@bank" does not.
        /// </summary>
        const string _upiRegex = @"^[\w\.\-_]{3,}@[a-zA-Z]{3,}";
        public UPISetupPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            // The save command follows CanNavigate only; DetailsFilled is exposed separately.
            CommandSave = new DelegateCommand(Save).ObservesCanExecute(() => CanNavigate);
        }

        public bool ShowSkip
        {
            get { return _navToHome; }
            set { SetProperty(ref _navToHome, value); }
        }

        public string UPIPayeeName
        {
            get { return _UPIPayeeName; }
            set { SetProperty(ref _UPIPayeeName, value, IsDetailsFilled); }
        }

        public string UPIId
        {
            get { return _upiId; }
            set { SetProperty(ref _upiId, value, IsDetailsFilled); }
        }

        public string ReEnterUPIId
        {
            get { return _reEnterUPIId; }
            set { SetProperty(ref _reEnterUPIId, value, IsDetailsFilled); }
        }


        public bool DetailsFilled
        {
            get { return _detailsFilled; }
            set { SetProperty(ref _detailsFilled, value); }
        }

        public bool IsIndiaLocation
        {
            get { return _isIndiaLocation; }
            set { SetProperty(ref _isIndiaLocation, value); }
        }


        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            ShowSkip = parameters.GetValue<bool>(AppNavigationParameters.NavToHome);
            // An exact comparison with "IN", so any other casing counts as outside India.
            IsIndiaLocation = App.Branch.Country == "IN";
            // Fields are prefilled only when the branch already has UPI details.
            if (App.Branch.UPI is not null)
            {
                // Null or empty stored values become empty strings. ReEnterUPIId is not prefilled,
                // so DetailsFilled stays false until the ID is typed again.
                UPIPayeeName = string.IsNullOrEmpty(App.Branch.UPI.UPIPayeeName) ? string.Empty : App.Branch.UPI.UPIPayeeName;
                UPIId = string.IsNullOrEmpty(App.Branch.UPI.UPIId) ? string.Empty : App.Branch.UPI.UPIId;
            }
        }
        async void Save()
        {
            try
            {
                CanNavigate = false;
                //Confirm
                if (!await UserDialogs.Instance.ConfirmAsync(Resx.AppMessages.ConfirmSaveChanges, Resx.AppResources.StringConfirm, Resx.AppResources.StringYes, Resx.AppResources.StringNo))
                {
                    return;
                }
                //Save
                UserDialogs.Instance.ShowLoading();
                // The UPI ID is trimmed but the payee name is sent as entered.
                var response = await ServiceClient.PostAsync<UPISetupRequest, PayoutSetupResponse>(MethodOperations.Post, "Post", $"{{0}}/{ServiceConstants.Payout}/{ServiceConstants.SetupUPI}", new UPISetupRequest() 
                { 
                    BusinessId = App.BusinessEntityConfiguration.Id,
                    UPIId = UPIId.Trim(),
                    UPIPayeeName = UPIPayeeName,
                    BranchId = App.Branch.BranchId
                }, LocalSettings.DeviceInfo.Token);
                UserDialogs.Instance.HideLoading();
                // A null response shows nothing. Unlike the tier pages, success does not navigate
                // back.
                if (response is not null)
                {
                    App.BusinessEntityConfiguration = response.Business;
                    App.Branch = App.BusinessEntityConfiguration.GetBranch(App.Branch.BranchId);
                    App.UPI = App.Branch.UPI;
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(Resx.AppMessages.SaveChangesSuccess, Resx.AppResources.StringInfo, Resx.AppResources.StringOK);
                }
            }
            catch (Exception exc)
            {
                UserDialogs.Instance.HideLoading();
                // Exceptions go to App Center crash tracking only when internet access is
                // reported; otherwise an offline alert is shown instead.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(exc);
                    await UserDialogs.Instance.AlertAsync(exc.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(Resx.AppMessages.ErrorNoInternetAccess, Resx.AppResources.StringOffline, Resx.AppResources.StringOK);
                }
            }
            finally
            {
                CanNavigate = true;
            }
        }

        void IsDetailsFilled()
        {
            // Requires a signed-in user in LocalSettings.User, all three fields non-blank, a
            // pattern match limited to 250 ms, and the two IDs equal after trimming, ignoring
            // case; e.g. "Shop@Bank" and " shop@bank " count as the same.
            DetailsFilled = LocalSettings.User is not null &&
                            !string.IsNullOrWhiteSpace(UPIId) &&
                            !string.IsNullOrWhiteSpace(UPIPayeeName) &&
                            !string.IsNullOrWhiteSpace(ReEnterUPIId) &&
                            Regex.IsMatch(UPIId, _upiRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)) &&
                            string.Equals(UPIId?.Trim(), ReEnterUPIId?.Trim(), StringComparison.OrdinalIgnoreCase);

        }
    }
}
