/*
 * Holds the bank account form for payouts and keeps a DetailsFilled flag that says whether the
 * form is complete. Setting the account name, number, confirmation or financial-institution code
 * runs a callback through SetProperty, and each of those paths ends in IsDetailsFilled, so the
 * flag is recomputed after every relevant edit. Outside the US, a code of full length starts a
 * lookup that fills the bank name, branch and address, and a shorter code clears them. The
 * required code length and whether the routing-number field shows both come from the branch
 * country, which is read once in the constructor.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct.RazorPay;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Prism.Mvvm;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class PayoutSettingsViewModel : BindableBase
    {
        /// <summary>
        /// Required length of the code: 9 when the branch country is "US", otherwise 11. Both the
        /// lookup trigger and IsDetailsFilled compare against it.
        /// </summary>
        private int _fiCodeLength;
        private bool _hideAccountNumber;
        private bool _accountNumberFocused;
        /// <summary>
        /// Taken from the lookup result's Rtgs flag, and reset to false when a non-US code is
        /// shortened below the required length.
        /// </summary>
        private bool _rtgs;
        private bool _showRoutingNumber;
        private bool _isSameasAbove;
        private bool _detailsFilled;
        private string _accountName;
        private string _accountNumber;
        private string _accountNumberConfirm;
        private string _fiCode;
        private string _bankName;
        private string _emailId;
        private string _accountNumberError;
        private string _bankBranchName;
        private string _bankBranchAddress;
        private string _stringReenterAccountNumber;
        private List<string> _payoutTypeList;
        private readonly IServiceClient _serviceClient;

        public string PayoutType { get; set; }
        public string PayoutAccountId { get; set; }
        public bool PayoutAccountBankRTGS { get; set; }
        public string PayoutContactId { get; set; }

        public PayoutSettingsViewModel(IServiceClient serviceClient)
        {
            _serviceClient = serviceClient;
            // Country is read only here, so a branch change after construction does not update the
            // length or the routing-number visibility.
            _fiCodeLength = App.Branch.Country == "US" ? 9 : 11;
            ShowRoutingNumber = App.Branch.Country == "US";
            // Produces one list entry per PayoutType member, named by ToString, in the order
            // Enum.GetValues returns them, which is by underlying value.
            var types = Enum.GetValues(typeof(PayoutType));

            PayoutTypeList = new List<string>();
            foreach (PayoutType paytype in types)
            {
                PayoutTypeList.Add(paytype.ToString());
            }
        }

        /// <summary>
        /// Returns true only when type, name, code, bank name and account number are all non-blank.
        /// Unlike IsDetailsFilled, it checks neither the code length nor whether the confirmation
        /// matches.
        /// </summary>
        public bool Validate()
        {
            if (string.IsNullOrWhiteSpace(PayoutType) || string.IsNullOrWhiteSpace(PayoutAccountName) || string.IsNullOrWhiteSpace(PayoutAccountFICode) ||
                string.IsNullOrWhiteSpace(PayoutAccountBankName) || string.IsNullOrWhiteSpace(PayoutAccountNumber))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs whenever AccountNumberFocused changes value, in either direction. It clears the
        /// confirmation and the error and shows the number again, so the confirmation has to be
        /// typed again after the number is edited.
        /// </summary>
        private void FocusAccountNumber()
        {
            AccountNumberConfirm = string.Empty;
            // These two lines follow the confirmation reset on purpose. Clearing a non-empty
            // confirmation runs ReenterAccountNumber, which hides the number and may set a
            // mismatch error, and these lines undo both.
            HideAccountNumber = false;
            AccountNumberError = string.Empty;
        }

        /// <summary>
        /// Runs on every code change. For example, with an 11-character non-US code and no bank
        /// name yet, it shows a loading indicator, fetches the bank data, fills the fields and then
        /// recomputes DetailsFilled.
        /// </summary>
        private async void FICodeFilled()
        {
            // Shortening a non-US code below the required length clears the fields a lookup
            // filled. For example, going from 11 to 10 characters clears them, so typing the 11th
            // character again passes the blank check below and fetches afresh.
            if (App.Branch.Country != "US" && PayoutAccountFICode.Length < _fiCodeLength)
            {
                _rtgs = false;
                PayoutAccountBankName = string.Empty;
                PayoutAccountBankBranchName = string.Empty;
                PayoutAccountBankBranchAddress = string.Empty;
            }

            // A lookup runs only while the bank name or branch name is blank. Replacing one
            // character of a filled full-length code therefore does not fetch again.
            if (string.IsNullOrWhiteSpace(PayoutAccountBankName) || string.IsNullOrWhiteSpace(PayoutAccountBankBranchName))
            {
                // The length must match exactly. If the code is null, the null-conditional yields
                // null, which never equals the length.
                if (App.Branch.Country != "US" && PayoutAccountFICode?.Length == _fiCodeLength)
                {
                    UserDialogs.Instance.ShowLoading();

                    try
                    {
                        // The code is appended to the lookup endpoint path. A null result leaves
                        // the bank fields as they were.
                        var ifscData = await _serviceClient.GetAsync<IFSCData>("https://ifsc.razorpay.com/" + PayoutAccountFICode, "", "application/json");
                        if (ifscData != null)
                        {
                            _rtgs = ifscData.Rtgs;
                            PayoutAccountBankName = ifscData.Bank;
                            PayoutAccountBankBranchName = ifscData.Branch;
                            // The address parts are joined with single spaces. A null part
                            // concatenates as an empty string, so doubled spaces can appear.
                            PayoutAccountBankBranchAddress = ifscData.Address + " " + ifscData.City + " " + ifscData.District + " " + ifscData.State;
                        }
                        // The loading indicator is hidden on the success path here and on the
                        // failure path in the catch block.
                        UserDialogs.Instance.HideLoading();
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.HideLoading();

                        // With internet access, the exception goes to crash tracking and its
                        // message is shown. Without access, a generic offline alert is shown
                        // instead.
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
            }
            // Because the lookup is awaited, this recompute runs after the fields are set, or
            // after the error alert is dismissed.
            IsDetailsFilled();
        }

        /// <summary>
        /// Runs on every confirmation change. It hides the account number and shows a mismatch
        /// error whenever the confirmation differs from the number, including while it is only
        /// partly typed.
        /// </summary>
        private void ReenterAccountNumber()
        {
            HideAccountNumber = true;
            AccountNumberError = string.Empty;
            if (PayoutAccountNumber != AccountNumberConfirm)
            {
                AccountNumberError = AppResources.StringAccountNumberError;
            }
            IsDetailsFilled();
        }

        /// <summary>
        /// DetailsFilled requires a non-null LocalSettings.User, a non-blank name and number, a
        /// confirmation equal to the number, a code of exactly the required length, and a bank
        /// name. For example, with the US length of 9, an 8-character code yields false even if
        /// everything else is filled.
        /// </summary>
        public void IsDetailsFilled()
        {
            DetailsFilled = LocalSettings.User != null && !string.IsNullOrWhiteSpace(PayoutAccountName) && !string.IsNullOrWhiteSpace(PayoutAccountNumber) && PayoutAccountNumber == AccountNumberConfirm &&
                !string.IsNullOrWhiteSpace(PayoutAccountFICode) && PayoutAccountFICode.Length == _fiCodeLength && !string.IsNullOrWhiteSpace(PayoutAccountBankName);

            if (DetailsFilled)
            {
                AccountNumberError = string.Empty;
            }
        }

        public bool DetailsFilled
        {
            get => _detailsFilled;
            set => SetProperty(ref _detailsFilled, value);
        }

        public bool HideAccountNumber
        {
            get => _hideAccountNumber;
            set => SetProperty(ref _hideAccountNumber, value);
        }

        public bool AccountNumberFocused
        {
            get => _accountNumberFocused;
            // Prism's SetProperty runs FocusAccountNumber only when the value actually changes.
            set => SetProperty(ref _accountNumberFocused, value, FocusAccountNumber);
        }

        public bool ShowRoutingNumber
        {
            get => _showRoutingNumber;
            set => SetProperty(ref _showRoutingNumber, value);
        }

        public string PayoutAccountName
        {
            get => _accountName;
            set => SetProperty(ref _accountName, value, IsDetailsFilled);
        }

        public string PayoutAccountNumber
        {
            get => _accountNumber;
            set => SetProperty(ref _accountNumber, value, IsDetailsFilled);
        }

        public string AccountNumberError
        {
            get => _accountNumberError;
            set => SetProperty(ref _accountNumberError, value);
        }
        public string AccountNumberConfirm
        {
            get => _accountNumberConfirm;
            set => SetProperty(ref _accountNumberConfirm, value, ReenterAccountNumber);
        }

        public string PayoutAccountFICode
        {
            get => _fiCode;
            // Every change runs FICodeFilled, which may start a network lookup.
            set => SetProperty(ref _fiCode, value, FICodeFilled);
        }

        public string PayoutAccountBankName
        {
            get => _bankName;
            // The bank name, branch and address setters have no callback, so setting them alone
            // does not refresh DetailsFilled. FICodeFilled recomputes it at its end instead.
            set => SetProperty(ref _bankName, value);
        }

        public string StringReenterAccountNumber
        {
            get => _stringReenterAccountNumber;
            set => SetProperty(ref _stringReenterAccountNumber, value);
        }

        public string EmailId
        {
            get => _emailId;
            set => SetProperty(ref _emailId, value);
        }

        public string PayoutAccountBankBranchName
        {
            get => _bankBranchName;
            set => SetProperty(ref _bankBranchName, value);
        }

        public string PayoutAccountBankBranchAddress
        {
            get => _bankBranchAddress;
            set => SetProperty(ref _bankBranchAddress, value);
        }

        public bool IsSameasAbove
        {
            get => _isSameasAbove;
            set => SetProperty(ref _isSameasAbove, value);
        }

        public List<string> PayoutTypeList
        {
            get => _payoutTypeList;
            set => SetProperty(ref _payoutTypeList, value);
        }
    }
}
