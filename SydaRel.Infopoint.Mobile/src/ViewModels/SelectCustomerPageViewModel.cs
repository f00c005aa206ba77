/*
 * Popup that lets the user search for a customer, pick one, start a new customer, or close without
 * choosing. Each command clears CanNavigate while it runs, so only one of them can act at a time.
 * Choosing or closing clears the whole popup stack and sends "CustomerSelection" back to the page
 * below. A choice also sends the chosen row under "Pass". New customer goes back one page with a
 * "NewCustomer" flag. The "AllowNewCustomer" navigation parameter only sets a bindable flag.
 */
namespace SydaRel.Infopoint.Mobile.ViewModels
{
    using Acr.UserDialogs;
    using SydaRel.Infopoint.Base.Service;
    using SydaRel.Infopoint.Mobile.Core;
    using SydaRel.Infopoint.Mobile.Resx;
    using SydaRel.Infopoint.Mobile.ViewModels.Base;
    using Prism.Commands;
    using Prism.Navigation;
    using System;
    using System.Collections.ObjectModel;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using CustomerPass = SydaRel.Infopoint.Base.Struct.CustomerPass;

    public class SelectCustomerPageViewModel : ViewModelBase
    {
        private string _searchText;
        private bool _allowNewCustomer;

        public DelegateCommand CommandSearch { get; private set; }

        public DelegateCommand CommandClosePopup { get; private set; }

        public DelegateCommand CommandNewCustomer { get; private set; }

        public DelegateCommand<CustomerViewModel> CommandSelected { get; private set; }

        /// <summary>
        /// Created up front so that SearchCustomer can Clear and refill it without a null check.
        /// The same instance stays bound unless the setter is used.
        /// </summary>
        private ObservableCollection<CustomerViewModel> _customers = new ObservableCollection<CustomerViewModel>();

        public SelectCustomerPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            this.CommandSearch = new DelegateCommand(SearchCustomer).ObservesCanExecute(() => this.CanNavigate);
            this.CommandSelected = new DelegateCommand<CustomerViewModel>(Selected).ObservesCanExecute(() => this.CanNavigate);
            this.CommandClosePopup = new DelegateCommand(ClosePopupAsync).ObservesCanExecute(() => this.CanNavigate);
            this.CommandNewCustomer = new DelegateCommand(NewCustomer).ObservesCanExecute(() => this.CanNavigate);

            this.Title = AppResources.TitleSelectCustomer;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // An absent parameter reads as false.
            this.AllowNewCustomer = parameters.GetValue<bool>("AllowNewCustomer");
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Closing sends "CustomerSelection" with no "Pass" key. The receiving page can use that to
        /// tell a cancel from a choice.
        /// </summary>
        private async void ClosePopupAsync()
        {
            this.CanNavigate = false;
            await this.NavigationService.ClearPopupStackAsync(new NavigationParameters { { "CustomerSelection", true } });
            this.CanNavigate = true;
        }

        /// <summary>
        /// The whole row view model is returned, not just the underlying pass.
        /// </summary>
        private async void Selected(CustomerViewModel customerViewModel)
        {
            this.CanNavigate = false;
            await this.NavigationService.ClearPopupStackAsync(new NavigationParameters { { "CustomerSelection", true }, { "Pass", customerViewModel } });
            this.CanNavigate = true;
        }

        public string SearchText
        {
            get
            {
                return _searchText;
            }

            set
            {
                this.SetProperty(ref _searchText, value);
            }
        }

        public ObservableCollection<CustomerViewModel> Customers
        {
            get
            {
                return _customers;
            }

            set
            {
                this.SetProperty(ref _customers, value);
            }
        }

        public bool AllowNewCustomer
        {
            get
            {
                return _allowNewCustomer;
            }

            set
            {
                this.SetProperty(ref _allowNewCustomer, value);
            }
        }

        private async void SearchCustomer()
        {
            try
            {
                this.CanNavigate = false;
                // A blank search returns early. The finally block still restores CanNavigate.
                if (string.IsNullOrWhiteSpace(this.SearchText))
                {
                    return;
                }

                var response = await GetCustomerSearchResponse(this.SearchText);

                if (response != null)
                {
                    // The list is cleared and refilled in place, so bindings keep the same
                    // collection. A null response leaves the previous results showing.
                    this.Customers.Clear();
                    foreach (CustomerPass pass in response.PassList)
                    {
                        this.Customers.Add(new CustomerViewModel(pass, false));
                    }
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                // app is online but error occurred
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                // app is offline
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, SydaRel.Infopoint.Mobile.Resx.AppResources.StringOK);
                }
            }
            finally
            {
                this.CanNavigate = true;
            }
        }

        /// <summary>
        /// Goes back one page instead of clearing the popup stack as selection does, and passes
        /// "NewCustomer" set to true.
        /// </summary>
        private async void NewCustomer()
        {
            this.CanNavigate = false;
            await NavigationService.GoBackAsync(new NavigationParameters { { "NewCustomer", true } });
            this.CanNavigate = true;
        }
    }
}
