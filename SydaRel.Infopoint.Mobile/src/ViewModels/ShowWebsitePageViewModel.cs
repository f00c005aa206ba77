/*
 * Picks one of six fixed web pages from the navigation parameters and exposes it as WebViewUrl for
 * a web view, along with a flag for showing a close button. DetailType chooses terms and
 * conditions, pricing or contact us, and SelectedCountry chooses between the US and IN version of
 * that page. Close goes back on the normal navigation stack rather than clearing popups.
 */
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class ShowWebsitePageViewModel : ViewModelBase
    {
        private string _webViewUrl;
        /// <summary>
        /// Paired constants: the US variant is used for SelectedCountry "+1", the IN variant for
        /// any other value.
        /// </summary>
        private const string _termsAndConditionsUrlIN = "https://www.vendor.example/business-tandc-in.html";
        private const string _termsAndConditionsUrlUS = "https://www.vendor.example/business-tandc-us.html";
        private const string _pricingUS = "https://www.vendor.example/pricing-us.html";
        private const string _pricingIN = "https://www.vendor.example/pricing-in.html";
        private const string _contactUsUS = "https://www.vendor.example/contactus-us.html";
        private const string _contactUsIN = "https://www.vendor.example/contactus-in.html";
        private bool _showCloseButton;
        public DelegateCommand CommandClose { get; private set; }

        public ShowWebsitePageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            CommandClose = new DelegateCommand(Close).ObservesCanExecute(() => CanNavigate);
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            string selectedCountry = parameters.GetValue<string>("SelectedCountry");
            var detailType = parameters.GetValue<string>("DetailType");
            // The match is exact and case-sensitive; an unknown or missing DetailType leaves
            // WebViewUrl as it was.
            switch (detailType)
            {
                case "TandC":
                    // Any country other than "+1", including none, gets the IN page.
                    WebViewUrl = selectedCountry == "+1" ? _termsAndConditionsUrlUS : _termsAndConditionsUrlIN;
                    break;
                case "pricing":
                    WebViewUrl = selectedCountry == "+1" ? _pricingUS : _pricingIN;
                    break;
                case "contactus":
                    WebViewUrl = selectedCountry == "+1" ? _contactUsUS : _contactUsIN;
                    break;
            }
            // The caller decides through this parameter whether the view offers a close button.
            ShowCloseButton = parameters.GetValue<bool>("ShowCloseButton");
            base.OnNavigatedTo(parameters);
        }

        private async void Close()
        {
            CanNavigate = false;
            // CanNavigate stays false during the back navigation, which disables CommandClose
            // until it finishes.
            await this.NavigationService.GoBackAsync();
            CanNavigate = true;
        }
        public string WebViewUrl
        {
            get => _webViewUrl;
            set => SetProperty(ref _webViewUrl, value);
        }
        public bool ShowCloseButton
        {
            get => _showCloseButton;
            set => SetProperty(ref _showCloseButton, value);
        }
    }
}
