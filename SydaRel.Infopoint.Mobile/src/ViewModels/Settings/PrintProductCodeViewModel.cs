/*
 * Prints barcode labels for a product passed in by navigation. OnNavigatedTo keeps the product and
 * previews its barcode image when the URL starts with "http". Print builds HTML labels from the
 * size, copy and per-row settings and passes a WebView to the platform IPrintService resolved
 * through DependencyService. Cancel closes the popup stack. Both commands are disabled while
 * CanNavigate is false.
 */
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Linq;
using SydaRel.Infopoint.Mobile.Interfaces;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Mobile.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    public class PrintProductCodeViewModel : ViewModelBase
    {
        #region Properties
        /// <summary>
        /// May be null when no "Product" parameter was passed; Print reads it with
        /// null-conditionals, so labels then print with empty fields.
        /// </summary>
        private Product _product;

        private ImageSource _barcodeImage;
        public ImageSource BarcodeImage
        {
            get => _barcodeImage;
            set => SetProperty(ref _barcodeImage, value);
        }

        private int _barcodeHeight;
        public int BarcodeHeight
        {
            get => _barcodeHeight;
            set => SetProperty(ref _barcodeHeight, value);
        }
        private int _barcodeWidth;
        public int BarcodeWidth
        {
            get => _barcodeWidth;
            set => SetProperty(ref _barcodeWidth, value);
        }
        private int _noOfCopies;
        public int NoOfCopies
        {
            get => _noOfCopies;
            set => SetProperty(ref _noOfCopies, value);
        }

        private int _noOfBarcodesInRow;
        public int NoOfBarcodesInRow
        {
            get => _noOfBarcodesInRow;
            set => SetProperty(ref _noOfBarcodesInRow, value);
        }
        #endregion
        #region Commands
        public DelegateCommand CommandPrint { get; private set; }
        public DelegateCommand CommandCancel { get; private set; }
        #endregion
        #region Constructor
        public PrintProductCodeViewModel(INavigationService navigationService
        , IServiceClient serviceClient
        , IStorageClient storageClient
            )
            : base(navigationService
                  , serviceClient
                  , storageClient
                  )
        {
            CommandPrint = new DelegateCommand(Print)
                .ObservesCanExecute(() => CanNavigate);
            CommandCancel = new DelegateCommand(Cancel)
                .ObservesCanExecute(() => CanNavigate);
        }
        #endregion

        #region Methods
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _product = parameters.GetValue<Product>("Product");
            if (_product != null)
            {
                // The ?? binds before ?:, so a null URL yields false and no image. "https" URLs
                // also pass the "http" prefix test.
                BarcodeImage = _product.BarcodeUrl?.StartsWith("http") ?? false ? ImageSource.FromUri(new Uri(_product.BarcodeUrl)) : null;
            }
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Prints the labels as a web view through the platform's print service: the copies in
        /// rows of the chosen number of barcodes, each the product's barcode image at the chosen
        /// size with its code and short description.
        /// </summary>
        private void Print()
        {
            CanNavigate = false;
            // Product values and sizes are written straight into the HTML markup.
            var label = $"<div style=\"display:inline-block\"><img src=\"{_product?.BarcodeUrl}\" width=\"{BarcodeWidth}\" height=\"{BarcodeHeight}\" /><br/>{_product?.Code} {_product?.ShortDesc}</div>";
            // A break follows every label whose one-based position is a multiple of the row size.
            // With 5 copies and 2 per row, breaks follow labels 2 and 4, giving rows of 2, 2 and
            // 1. Zero or negative values count as 1, so at least one label prints and zero per row
            // puts one label on each line.
            var labels = Enumerable.Repeat(label, Math.Max(NoOfCopies, 1)).Select((html, index) => (index + 1) % Math.Max(NoOfBarcodesInRow, 1) == 0 ? html + "<br/>" : html);
            // Print is not awaited, so CanNavigate is restored as soon as this call returns.
            DependencyService.Get<IPrintService>().Print(new WebView { Source = new HtmlWebViewSource { Html = "<html><body>" + string.Concat(labels) + "</body></html>" } });
            CanNavigate = true;
        }

        private async void Cancel()
        {
            try
            {
                CanNavigate = false;
                // Closes the popup without passing any parameters back to the page beneath.
                await NavigationService.ClearPopupStackAsync();
            }
            catch (System.Exception ex)
            {
                // Same handling as elsewhere: the error is tracked and shown while online,
                // otherwise an offline alert appears.
                UserDialogs.Instance.HideLoading();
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
        #endregion
    }
}
