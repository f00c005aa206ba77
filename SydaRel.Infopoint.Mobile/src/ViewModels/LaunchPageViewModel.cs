/*
 * Launch page view model that passes its services to the shared base and clears two other view
 * models' static Initialized flags whenever it is constructed.
 */
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.AppModel;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Views;
using Acr.UserDialogs;
using Xamarin.Essentials;
using SydaRel.Infopoint.Mobile.ViewModels.Base;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class LaunchPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The base constructor takes the service client before the storage client, so the
        /// arguments are reordered here.
        /// </summary>
        public LaunchPageViewModel(INavigationService navigationService, IStorageClient storageClient, IServiceClient serviceClient) : base(navigationService, serviceClient, storageClient)
        {
            CampaignsPageViewModel.Initialized = false;
            CustomersPageViewModel.Initialized = false;
        }
    }
}
