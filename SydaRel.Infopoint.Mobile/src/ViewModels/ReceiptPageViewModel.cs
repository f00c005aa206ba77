/*
 * Holds the receipt URL for a receipt page: Initialize reads the "ReceiptUrl" navigation parameter
 * and publishes it through the bindable ReceiptUrl property.
 */
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Navigation;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class ReceiptPageViewModel : ViewModelBase
    {
        private string _receiptUrl;
        /// <summary>
        /// Takes the storage client before the service client and passes both to the base in the
        /// base's own order.
        /// </summary>
        public ReceiptPageViewModel(INavigationService navigationService, IStorageClient storageClient, IServiceClient serviceClient) : base(navigationService, serviceClient, storageClient)
        {
        }
        public override void Initialize(INavigationParameters parameters)
        {
            ReceiptUrl = parameters.GetValue<string>("ReceiptUrl");
            base.Initialize(parameters);
        }
        #region Properties
        public string ReceiptUrl
        {
            get => _receiptUrl;
            set => SetProperty(ref _receiptUrl, value);
        }
        #endregion
    }
}
