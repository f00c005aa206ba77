/*
 * View model for the main page. It hands its navigation, service and storage clients to
 * ViewModelBase and does nothing on navigation.
 */
namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    using Prism.Navigation;

    using SydaRel.Infopoint.Mobile.Core;

    public class MainPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The base constructor takes the service client before the storage client, the reverse of
        /// this constructor's parameter order.
        /// </summary>
        public MainPageViewModel(INavigationService navigationService,
            IStorageClient storageClient,
            IServiceClient serviceClient) :
            base(navigationService,
                serviceClient,
                storageClient)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
        }
    }
}
