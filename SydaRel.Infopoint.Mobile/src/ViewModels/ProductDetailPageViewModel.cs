/*
 * Shows one product received through navigation. On leaving, it adds a "ProductDetail" flag to the
 * outgoing parameters so the receiving page can tell where navigation came from. The file also
 * holds a small container that pairs a benefit id with the service items it applies to.
 */
using Acr.UserDialogs.Infrastructure;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using System.Collections.Generic;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using Acr.UserDialogs;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class ProductDetailPageViewModel : ViewModelBase
    {
        private ProductViewModel _product;

        public ProductViewModel Product
        {
            get => _product;
            set { SetProperty(ref _product, value); }
        }

        public ProductDetailPageViewModel(
            INavigationService navigationService,
            IServiceClient serviceClient,
            IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // Prism's GetValue returns null when no "Product" parameter was passed, leaving
            // Product empty.
            Product = parameters.GetValue<ProductViewModel>("Product");

            base.Initialize(parameters);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            parameters.Add("ProductDetail", true);

            base.OnNavigatedFrom(parameters);
        }
    }

    public class BenefitApplicableServiceItems
    {
        public string BenefitId { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add items without a null check.
        /// </summary>
        public List<SydaRel.Infopoint.Base.Struct.ServiceItem> ApplicableItems { get; set; } = new List<SydaRel.Infopoint.Base.Struct.ServiceItem>();
    }
}
