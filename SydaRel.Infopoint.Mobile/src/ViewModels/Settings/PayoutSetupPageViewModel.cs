/*
 * Edits the payout accounts of one branch and posts them to the service. Initialize builds one
 * PayoutSettingsViewModel entry for each stored payout, masking account numbers to their last four
 * characters, or builds a single blank entry; IsSameasAbove adds or removes a second entry. Save
 * confirms with the user, rejects duplicate payout types and entries that fail validation, and
 * restores masked numbers through ResolveAccountNumber. It then posts the request, and on a
 * response replaces the app's business configuration and refreshes both App.Branch and the page's
 * branch from it. CanNavigate stays false while saving, which disables the save command.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;

using Newtonsoft.Json;
using Xamarin.Essentials;
using Prism.Commands;
using Prism.Navigation;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    public class PayoutSetupPageViewModel : ViewModelBase
    {
        #region Commands
        public DelegateCommand CommandSave { get; set; }
        #endregion

        #region Backing Fields
        private bool _detailsFilled;
        private IServiceClient _serviceClient { get; set; }
        private bool _navToHome;
        private bool _isSameasAbove;
        private BranchLocation _branch;
        private ObservableCollection<PayoutSettingsViewModel> _payoutSettings = new ObservableCollection<PayoutSettingsViewModel>();
        #endregion

        #region Properties
        public bool DetailsFilled
        {
            get => _detailsFilled;
            set => SetProperty(ref _detailsFilled, value);
        }
        #endregion

        #region Constructor
        public PayoutSetupPageViewModel(INavigationService navigationService
            , IServiceClient serviceClient
            , IStorageClient storageClient
            )
            : base(navigationService
                  , serviceClient
                  , storageClient
                  )
        {
            // Save is disabled while CanNavigate is false, and Save itself sets the flag false for
            // its whole run.
            CommandSave = new DelegateCommand(Save).ObservesCanExecute(() => CanNavigate);
            _serviceClient = serviceClient;
        }

        

        #endregion

        #region Methods
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // ShowSkip follows the NavToHome parameter; a missing key yields the default, false.
            ShowSkip = parameters.GetValue<bool>("NavToHome");
            // The branch chosen in the list; without one, the app's current branch.
            _branch = parameters.GetValue<BranchLocation>("Branch") ?? App.Branch;
            // The PayoutSettings.Any() check stops a repeated Initialize from adding the stored
            // payouts a second time.
            if (_branch.Payout != null && _branch.Payout.Any() && !PayoutSettings.Any())
            {
                foreach (var p in _branch.Payout)
                {
                    // Account numbers are shown masked: a stored "1234567890" becomes
                    // "******7890", and one shorter than four characters becomes just "******".
                    // The e-mail comes from the signed-in user, not from the stored payout.
                    PayoutSettings.Add(new PayoutSettingsViewModel(_serviceClient)
                    {
                        PayoutType = p.PayoutType.ToString(),
                        PayoutAccountName = p.PayoutAccountName,
                        PayoutAccountNumber = !string.IsNullOrWhiteSpace(p.PayoutAccountNumber) ? $"******{(p.PayoutAccountNumber.Length >= 4 ? p.PayoutAccountNumber.Substring(p.PayoutAccountNumber.Length - 4, 4) : string.Empty)}" : string.Empty,
                        PayoutAccountFICode = p.PayoutAccountFICode,
                        PayoutAccountBankName = p.PayoutAccountBankName,
                        PayoutAccountBankBranchName = p.PayoutAccountBankBranchName,
                        PayoutAccountBankBranchAddress = p.PayoutAccountBankBranchAddress,
                        EmailId = LocalSettings.User.EmailId,
                        IsSameasAbove = p.IsSameasAbove
                    });
                }
                // Taken from the first stored payout. Setting it runs UseOnceAccountforBoth, which
                // adds a blank second entry when true and fewer than two exist, or removes the
                // second entry when false and more than one exists.
                IsSameasAbove = _branch.Payout.FirstOrDefault().IsSameasAbove;
            }
            else
            {
                // With no stored payouts the page starts with one blank entry carrying the user's
                // e-mail.
                PayoutSettings.Add(new PayoutSettingsViewModel(_serviceClient)
                {
                    EmailId = LocalSettings.User.EmailId
                });
            }
        }

        private async void Save()
        {
            try
            {
                // Turning the flag off here and back on in finally covers every exit, including
                // the early returns after a declined confirmation or a failed check.
                CanNavigate = false;
                var result = await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmSaveChanges, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo);
                if (!result) return;
                var payouts = new List<PayoutSettings>();
                // Any payout type used by more than one entry stops the save; for example, two
                // entries of the same type show the select-payout-type error and nothing is
                // posted.
                if (PayoutSettings.GroupBy(c => c.PayoutType)
                .Where(d => d.Count() > 1)
                .Select(c => c.Key).ToList().Count > 0)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorSelectPayoutType);
                    return;
                }
                // The loop runs over a snapshot, and the first entry failing Validate aborts the
                // whole save, so nothing is posted unless every entry is valid.
                foreach (var paymentSetting in PayoutSettings.ToList())
                {
                    if (!paymentSetting.Validate())
                    {
                        await UserDialogs.Instance.AlertAsync(AppMessages.AllFieldsAreMandatory);
                        return;
                    }
                    else
                    {
                        // The page-level IsSameasAbove is written to every payout, and EmailId is
                        // sent empty whatever the entry holds.
                        payouts.Add(new PayoutSettings
                        {
                            PayoutType = paymentSetting.PayoutType.ToString(),
                            PayoutAccountName = paymentSetting.PayoutAccountName,
                            PayoutAccountNumber = ResolveAccountNumber(paymentSetting),
                            PayoutAccountBankBranchAddress = paymentSetting.PayoutAccountBankBranchAddress,
                            PayoutAccountBankBranchName = paymentSetting.PayoutAccountBankBranchName,
                            PayoutAccountBankName = paymentSetting.PayoutAccountBankName,
                            PayoutAccountBankRTGS = paymentSetting.PayoutAccountBankRTGS,
                            EmailId = string.Empty,
                            PayoutAccountFICode = paymentSetting.PayoutAccountFICode,
                            IsSameasAbove = this.IsSameasAbove
                        });
                    }
                }

                // The request carries the payouts together with the business id and the id of the
                // branch being edited.
                var response = await ServiceClient.PostAsync<PayoutSetupRequest, PayoutSetupResponse>(
                    MethodOperations.TransactionPost,
                    "Post",
                    "{0}/Payout/SetupPayout",
                    new PayoutSetupRequest
                    {
                        Payouts = payouts,
                        BusinessId = App.BusinessEntityConfiguration.Id,
                        BranchId = _branch.BranchId
                    },
                    LocalSettings.DeviceInfo.Token);
                UserDialogs.Instance.HideLoading();
                // A null response leaves all state unchanged and shows no confirmation.
                if (response != null)
                {
                    // The returned business replaces the app-wide configuration. App.Branch and
                    // _branch are then looked up again by id, so later saves compare masked text
                    // against the updated stored numbers.
                    App.BusinessEntityConfiguration = response.Business;
                    App.Branch = App.BusinessEntityConfiguration.GetBranch(App.Branch.BranchId);
                    _branch = App.BusinessEntityConfiguration.GetBranch(_branch.BranchId);
                    await UserDialogs.Instance.AlertAsync(AppMessages.SaveChangesSuccess, AppResources.StringInfo, AppResources.StringOK);
                }

            }
            catch (System.Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                // The connectivity check decides how the failure is reported. With internet access
                // the error is recorded through App Center Crashes and its message is shown;
                // otherwise an offline notice is shown instead.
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

        }

        /// <summary>
        /// Returns the account number to send for an entry. It finds the stored payout of the same
        /// type on _branch; if there is none, or its number is blank, the entered text is sent as
        /// is. If the entry still equals the masked form, for example "******7890" for a stored
        /// "1234567890", the stored full number is sent; any other text counts as a new number.
        /// </summary>
        private string ResolveAccountNumber(PayoutSettingsViewModel setting)
        {
            var stored = _branch.Payout?.FirstOrDefault(p => p.PayoutType.ToString() == setting.PayoutType?.ToString());
            if (stored == null || string.IsNullOrWhiteSpace(stored.PayoutAccountNumber)) return setting.PayoutAccountNumber;
            var n = stored.PayoutAccountNumber;
            var masked = $"******{(n.Length >= 4 ? n.Substring(n.Length - 4, 4) : string.Empty)}";
            return setting.PayoutAccountNumber == masked ? n : setting.PayoutAccountNumber;
        }

        public ObservableCollection<PayoutSettingsViewModel> PayoutSettings
        {
            get { return _payoutSettings; }
            set { SetProperty(ref _payoutSettings, value); }
        }

        public bool ShowSkip
        {
            get => _navToHome;
            set => SetProperty(ref _navToHome, value);
        }

        /// <summary>
        /// The callback runs UseOnceAccountforBoth only when the value actually changes, so the
        /// second entry is added or removed as the toggle flips.
        /// </summary>
        public bool IsSameasAbove
        {
            get => _isSameasAbove;
            set => SetProperty(ref _isSameasAbove, value, () =>
            {
                UseOnceAccountforBoth();
            });
        }

        /// <summary>
        /// Keeps the entry count in step with the toggle. True ensures at least two entries by
        /// appending a blank one; false removes the entry at index 1 when there is more than one,
        /// always keeping the first.
        /// </summary>
        private void UseOnceAccountforBoth()
        {
            if (IsSameasAbove)
            {
                if (PayoutSettings.Count < 2)
                {
                    var payout = new PayoutSettingsViewModel(_serviceClient)
                    {
                        EmailId = LocalSettings.User.EmailId
                    };
                    PayoutSettings.Add(payout);
                }
            }
            else
            {
                if (PayoutSettings.Count > 1)
                {
                    var payout = PayoutSettings[1];
                    PayoutSettings.Remove(payout);
                }
            }
        }
        #endregion
    }
}
