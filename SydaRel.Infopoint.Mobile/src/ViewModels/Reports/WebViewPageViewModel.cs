/*
 * Shows a report page whose address arrives as a navigation parameter, with a label saying whether
 * it is the summary or detailed form, and lets the user open the same address in a browser.
 * Initialize fills Url, IsSummary and PageDescription, and CommandOpenExternal hands Url to the
 * Xamarin.Essentials Browser.
 */
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Resx;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels.Reports
{
    public class WebViewPageViewModel : ViewModelBase
    {
        #region Fields

        private string _url;
        private string _pageDescription;
        private bool _isSummary;

        #endregion

        #region Public Properties

        public DelegateCommand CommandOpenExternal { get; private set; }

        #endregion

        public WebViewPageViewModel(INavigationService navigationService,
            IServiceClient serviceClient,
            IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            // Enabled only while CanNavigate is true.
            CommandOpenExternal = new DelegateCommand(OpenExternal).ObservesCanExecute(() => CanNavigate);
        }

        #region Command Methods

        private async void OpenExternal()
        {
            // Opens whatever Url holds at the time of the tap; SystemPreferred lets the platform
            // choose an in-app browser view where one is available.
            await Browser.OpenAsync(Url, BrowserLaunchMode.SystemPreferred);
        }

        #endregion

        #region Overrides

        public override void Initialize(INavigationParameters parameters)
        {
            // The keys "Url" and "Summary" must match those used by the page that navigates here;
            // the summary flag only picks the label text.
            Url = parameters.GetValue<string>("Url").ToString();
            IsSummary = parameters.GetValue<bool>("Summary");
            PageDescription = IsSummary == true ? AppResources.Summary : AppResources.Detailed;

            base.Initialize(parameters);
        }

        #endregion

        #region Properties

        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        public string PageDescription
        {
            get => _pageDescription;
            set => SetProperty(ref _pageDescription, value);
        }

        public bool IsSummary
        {
            get => _isSummary;
            set => SetProperty(ref _isSummary, value);
        }

        #endregion
    }
}
