/*
 * Drives a six-box one-time-code popup. Initialize reads the expected code, the description, how
 * to close, an optional follow-on route, a pass-through parameter and a contact number from the
 * navigation parameters. ProcessOTPAsync joins the six boxes and compares them with the expected
 * code. On a mismatch it alerts and clears the boxes; on a match it marks the code valid, closes
 * the popup, then navigates to the route if one was given. Every close clears the boxes and
 * returns "OTPPage", "OTPValid" and the pass-through parameter to the page beneath.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Navigation.Xaml;
using Prism.Services;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    public class OTPPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Chooses how the popup closes: true clears the whole popup stack, false goes back one
        /// step.
        /// </summary>
        private bool _clearPopup;
        /// <summary>
        /// Reset at the start of every check and sent back as "OTPValid", so it stays false when
        /// the popup is closed before a match.
        /// </summary>
        private bool _otpValid;

        private string _otp1;
        public string OTP1
        {
            get => _otp1;
            set => SetProperty(ref _otp1, value);
        }

        private string _otp2;
        public string OTP2
        {
            get => _otp2;
            set => SetProperty(ref _otp2, value);
        }

        private string _otp3;
        public string OTP3
        {
            get => _otp3;
            set => SetProperty(ref _otp3, value);
        }

        private string _otp4;
        public string OTP4
        {
            get => _otp4;
            set => SetProperty(ref _otp4, value);
        }

        private string _otp5;
        public string OTP5
        {
            get => _otp5;
            set => SetProperty(ref _otp5, value);
        }

        private string _otp6;
        public string OTP6
        {
            get => _otp6;
            set => SetProperty(ref _otp6, value);
        }
        /// <summary>
        /// Expected code; it must equal the joined boxes exactly, character for character and
        /// case-sensitively.
        /// </summary>
        private string _otpToMatch;

        private string _description;
        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }
        private string _url;
        private string _parameter;
        private string _contactNumber;
        private readonly IPageDialogService _pageDialogService;

        public DelegateCommand CommandCall { get; private set; }
        public DelegateCommand CommandClosePopup { get; private set; }
        public DelegateCommand CommandProcessOTP { get; private set; }

        public OTPPageViewModel(
            INavigationService navigationService
            , IPageDialogService pageDialogService
            , IServiceClient serviceClient
            , IStorageClient storageClient
        )
            : base(navigationService
                  , serviceClient
                  , storageClient
                  )
        {
            _pageDialogService = pageDialogService;
            // The dial command is disabled while CanNavigate is false, which Call sets for its own
            // duration.
            CommandCall = new DelegateCommand(Call)
                .ObservesCanExecute(() => CanNavigate);
            CommandClosePopup = new DelegateCommand(ClosePopupAsync);
            CommandProcessOTP = new DelegateCommand(ProcessOTPAsync);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            Description = parameters.GetValue<string>("Description");
            _otpToMatch = parameters.GetValue<string>("OTPToMatch");
            _clearPopup = parameters.GetValue<bool>("ClearPopup");
            _url = parameters.GetValue<string>("Url");
            _parameter = parameters.GetValue<string>("Parameter");
            _contactNumber = parameters.GetValue<string>("ContactNumber");
        }

        /// <summary>
        /// Async void so it can be bound as a command target; the awaited task does the work and is
        /// shared with ProcessOTPAsync.
        /// </summary>
        public async void ClosePopupAsync()
        {
            await ClosePopupTaskAsync();
        }

        private async Task ClosePopupTaskAsync()
        {
            // Boxes are cleared before leaving so a reused popup does not show the previous entry.
            OTP1 = OTP2 = OTP3 = OTP4 = OTP5 = OTP6 = string.Empty;
            if (_clearPopup)
                await NavigationService.ClearPopupStackAsync(new NavigationParameters
                {
                    {"OTPPage",true },
                    {"OTPValid",_otpValid },
                    {"Parameter",_parameter }
                });
            else
                await NavigationService.GoBackAsync(new NavigationParameters
                {
                    {"OTPPage",true },
                    {"OTPValid",_otpValid },
                    {"Parameter",_parameter }
                });
        }

        private async void Call()
        {
            CanNavigate = false;
            // A blank contact number skips the dialer, but CanNavigate is still restored below.
            if (!string.IsNullOrWhiteSpace(_contactNumber))
            {
                try
                {
                    PhoneDialer.Open(_contactNumber);
                }
                catch (System.Exception ex)
                {
                    // Any failure to open the dialer is shown as an alert instead of escaping the
                    // async void method.
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
            }
            CanNavigate = true;
        }

        public async void ProcessOTPAsync()
        {
            _otpValid = false;
            // C# string concatenation treats null boxes as empty, so "1","2",null,"4","5","6"
            // becomes "12456" and fails against "124456". If no expected code was passed,
            // Equals(null) is false and every entry is rejected.
            if (!((OTP1 + OTP2 + OTP3 + OTP4 + OTP5 + OTP6) ?? string.Empty).Equals(_otpToMatch))
            {
                await _pageDialogService.DisplayAlertAsync(AppResources.StringInvalid, AppMessages.ErrorOTPMismatch, AppResources.StringOK);
                OTP1 = OTP2 = OTP3 = OTP4 = OTP5 = OTP6 = string.Empty;
                return;
            }
            else
            {
                _otpValid = true;
                // The popup is closed first, so the optional route is navigated from the page that
                // opened it.
                await ClosePopupTaskAsync();
                if (!string.IsNullOrWhiteSpace(_url))
                {
                    await this.NavigationService.NavigateAsync(_url);
                }
            }
        }
    }
}
