/*
 * Lets an admin add or remove one admin account by email. Initialize loads the comma-separated
 * admin user and domain lists from the app options and takes an optional EmailId parameter. Each
 * EmailId change re-runs CheckDetailsFilled, which sets IsDetailsFilled. Save and DeleteTier both
 * ask for confirmation and post the trimmed, lower-cased email with the device token. They go back
 * a page only when the server returns true. While either runs, CanNavigate is false, which
 * disables both commands.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels.Admin
{
    /// <summary>
    /// Admin user setup page viewmodel
    /// </summary>
    public class AdminUserSetupPageViewModel : ViewModelBase
    {
        #region -- Private properties --
        /// <summary>
        /// IsDetailsFilled private property
        /// </summary>
        private bool _isDetailsFilled;

        /// <summary>
        /// CanDelete private property
        /// </summary>
        private bool _canDelete;

        /// <summary>
        /// EmailId private property
        /// </summary>
        private string _emailId;

        /// <summary>
        /// Users private property
        /// </summary>
        private List<string> _users;

        /// <summary>
        /// Domains private property
        /// </summary>
        private List<string> _domains;
        #endregion

        #region -- Public properties --
        /// <summary>
        /// CommandSave public property
        /// </summary>
        public DelegateCommand CommandSave { get; set; }

        /// <summary>
        /// CommandDelete public property
        /// </summary>
        public DelegateCommand CommandDelete { get; set; }
        #endregion

        #region -- Constructor --
        /// <summary>
        /// Admin user setup page viewmodel constructor
        /// </summary>
        public AdminUserSetupPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            // ObservesCanExecute ties both commands to CanNavigate, so clearing it in Save or
            // DeleteTier greys out both buttons until the finally block sets it back.
            CommandSave = new DelegateCommand(Save).ObservesCanExecute(() => CanNavigate);
            CommandDelete = new DelegateCommand(DeleteTier).ObservesCanExecute(() => CanNavigate);
        }
        #endregion

        #region -- Overrides --
        /// <summary>
        /// Initialize override method
        /// </summary>
        /// <param name="parameters">Page parameters</param>
        public override void Initialize(INavigationParameters parameters)
        {
            // The lists must be filled before EmailId is assigned, because the EmailId setter
            // calls CheckDetailsFilled, which reads them; a missing option gives an empty list
            // instead of null.
            _users = App.AppConfiguration.Options.AdminUsers?.Split(',').ToList() ?? new List<string>();
            _domains = App.AppConfiguration.Options.AdminDomains?.Split(',').ToList() ?? new List<string>();
            // EmailId is absent when opened from the New User command, so it is null and CanDelete
            // becomes false; a selected user passes its address, enabling delete.
            EmailId = parameters.GetValue<string>("EmailId");
            CanDelete = !string.IsNullOrWhiteSpace(EmailId);
            // Called explicitly because SetProperty runs its callback only when the value changes,
            // so a null EmailId assigned over the initial null would leave IsDetailsFilled
            // unevaluated.
            CheckDetailsFilled();
            base.Initialize(parameters);
        }
        #endregion

        #region -- Private helpers --
        /// <summary>
        /// DeleteTier method
        /// </summary>
        private async void DeleteTier()
        {
            try
            {
                // Set before the confirm dialog, so the commands stay disabled while the dialog is
                // open and a second tap cannot start another request.
                CanNavigate = false;
                if (await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmDeleteUser, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                {
                    UserDialogs.Instance.ShowLoading();
                    // The email is trimmed and lower-cased, matching the form CheckDetailsFilled
                    // compares against the user list.
                    bool result = await ServiceClient.PostAsync<string, bool>(MethodOperations.Post, "Post", "{0}/Account/DeleteAdminUser", EmailId.Trim().ToLower(), LocalSettings.DeviceInfo.Token);
                    UserDialogs.Instance.HideLoading();
                    // A false result leaves the page open with no message; only true navigates
                    // back.
                    if (result)
                        await NavigationService.GoBackAsync();
                }
            }
            catch (Exception ex)
            {
                // The loading indicator may still be showing if the post threw, so it is hidden
                // before any alert.
                UserDialogs.Instance.HideLoading();
                // With internet access the failure is treated as a real error, logged to App
                // Center, and its message shown; without access only the offline alert appears and
                // nothing is logged.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
            }
            finally
            {
                // Runs on confirm, cancel and error alike, so the commands are always re-enabled.
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Save method
        /// </summary>
        private async void Save()
        {
            try
            {
                // Mirrors DeleteTier: commands stay disabled from the confirm dialog until the
                // finally block.
                CanNavigate = false;
                if (await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmSaveChanges, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                {
                    UserDialogs.Instance.ShowLoading();
                    // Same posting and error handling as DeleteTier, but against the save
                    // endpoint.
                    bool result = await ServiceClient.PostAsync<string, bool>(MethodOperations.Post, "Post", "{0}/Account/SaveAdminUser", EmailId.Trim().ToLower(), LocalSettings.DeviceInfo.Token);
                    UserDialogs.Instance.HideLoading();
                    if (result)
                        await NavigationService.GoBackAsync();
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
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
            }
            finally
            {
                CanNavigate = true;
            }
        }

        /// <summary>
        /// CheckDetailsFilled method
        /// </summary>
        private void CheckDetailsFilled()
        {
            IsDetailsFilled = !string.IsNullOrWhiteSpace(EmailId) && EmailId.Contains('@') && _domains?.Any(c => c == EmailId.Split('@')[1].Trim().ToLower()) == true && _users != null && !_users.Any(c => c == EmailId.Trim().ToLower());
        }
        #endregion

        #region -- Public properties --
        /// <summary>
        /// IsDetailsFilled public property
        /// </summary>
        public bool IsDetailsFilled
        {
            get { return _isDetailsFilled; }
            set { SetProperty(ref _isDetailsFilled, value); }
        }

        /// <summary>
        /// CanDelete public property
        /// </summary>
        public bool CanDelete
        {
            get { return _canDelete; }
            set { SetProperty(ref _canDelete, value); }
        }

        /// <summary>
        /// EmailId public property
        /// </summary>
        public string EmailId
        {
            get { return _emailId; }
            // Every changed value re-runs CheckDetailsFilled, so IsDetailsFilled tracks typing in
            // the email field.
            set { SetProperty(ref _emailId, value, () => CheckDetailsFilled()); }
        }
        #endregion
    }
}
