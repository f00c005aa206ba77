/*
 * Shows a receipt for a customer and lets the user print it or email it. OnNavigatedTo reads the
 * business, customer and optional visit from the navigation parameters. It renders an HTML invoice
 * into Source using the template that matches the configured country code. Print hands that same
 * HTML to the print service. SendEmail asks the service to email the invoice for the stored visit.
 * Both commands share CanNavigate, so they are disabled while an email request is running.
 */
namespace SydaRel.Infopoint.Mobile.ViewModels
{
    using Acr.UserDialogs;
    using SydaRel.Infopoint.Base;
    using SydaRel.Infopoint.Base.Service;
    using SydaRel.Infopoint.Base.Struct;
    using SydaRel.Infopoint.Mobile.Controls;
    using SydaRel.Infopoint.Mobile.Core;
    using SydaRel.Infopoint.Mobile.Interfaces;
    using SydaRel.Infopoint.Mobile.Resx;
    using SydaRel.Infopoint.Mobile.ViewModels.Base;
    using SydaRel.Infopoint.Mobile.Views.Base;
    using Prism.Commands;
    using Prism.Navigation;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public class InvoicePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Injected platform service that receives the web view to print.
        /// </summary>
        private readonly IPrintService _printService;

        private string _source;
        private string _emailId;
        /// <summary>
        /// Visit taken from the navigation parameters. SendEmail sends its Id, and the invoice
        /// template model also receives it.
        /// </summary>
        private SydaRel.Infopoint.Base.Struct.CustomerVisit _visit;

        public string EmailId
        {
            get { return this._emailId; }
            set { this.SetProperty(ref _emailId, value); }
        }

        public DelegateCommand CommandEmail { get; set; }

        public DelegateCommand CommandPrint { get; set; }

        public string Source
        {
            get { return this._source; }
            set { this.SetProperty(ref _source, value); }
        }

        public InvoicePageViewModel(IServiceClient serviceClient, IStorageClient storageClient, INavigationService navigationService, IPrintService printService)
            : base(navigationService, serviceClient, storageClient)
        {
            this._printService = printService;

            this.Title = AppResources.StringReceipt;
            this.CommandEmail = new DelegateCommand(this.SendEmail).ObservesCanExecute(() => this.CanNavigate);
            this.CommandPrint = new DelegateCommand(this.Print).ObservesCanExecute(() => this.CanNavigate);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Prism's GetValue returns the type's default when a key is absent. A missing business
            // or customer therefore leaves Source unset, and the page has no HTML to show or
            // print.
            var business = parameters.GetValue<BusinessEntity>("Business");
            var customer = parameters.GetValue<CustomerPass>("Customer");

            if (business != null && customer != null)
            {
                this.EmailId = customer.EmailId;
                // The visit is optional here. SendEmail reads its Id, so it skips a missing
                // visit.
                this._visit = parameters.GetValue<CustomerVisit>("Visit");

                // The country code picks the invoice layout. Only "+91" and "+971" have their own
                // templates; any other value, including null, falls through to the US template.
                if (LocalSettings.CountryCode == "+91")
                {
                    var invoiceTemplate = new InvoiceTemplateIN
                    {
                        Model = new InvoiceViewModel(business, customer, this._visit)
                    };

                    this.Source = invoiceTemplate.GenerateString();
                }
                else if (LocalSettings.CountryCode == "+971")
                {
                    var invoiceTemplate = new InvoiceTemplateAE
                    {
                        Model = new InvoiceViewModel(business, customer, this._visit)
                    };

                    this.Source = invoiceTemplate.GenerateString();
                }
                else
                {
                    var invoiceTemplate = new InvoiceTemplateUS
                    {
                        Model = new InvoiceViewModel(business, customer, this._visit)
                    };

                    this.Source = invoiceTemplate.GenerateString();
                }
            }

            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Builds a web view that is never shown, loads the generated HTML into it, and passes it
        /// to the print service. If Source was never set, the view gets null HTML.
        /// </summary>
        private void Print()
        {
            var webView = new CustomWebView
            {
                Source = new HtmlWebViewSource
                {
                    Html = this.Source,
                }
            };

            this._printService.Print(webView);
        }

        private async void SendEmail()
        {
            try
            {
                // CanNavigate is cleared before the early-return check. The finally block still
                // runs on that return, so the commands are always re-enabled.
                this.CanNavigate = false;
                // A blank address or a missing visit is skipped silently, with no message.
                if (string.IsNullOrWhiteSpace(this.EmailId) || this._visit == null)
                {
                    return;
                }

                UserDialogs.Instance.ShowLoading();

                // The request carries one address and one visit Id, each wrapped in a single-item
                // list. The business Id and company name come from the app-wide business
                // configuration.
                var response = await this.ServiceClient.PostAsync<SendEmailRequest, SendEmailResponse>(MethodOperations.Service, "Post", "{0}/Customer/EmailInvoice",
                     new SendEmailRequest { BusinessId = App.BusinessEntityConfiguration.Id, CompanyName = App.BusinessEntityConfiguration.CompanyName, EmailIds = new System.Collections.Generic.List<string> { this.EmailId }, VisitIds = new System.Collections.Generic.List<string> { this._visit.Id } }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();

                // A null response gives no confirmation and no error message.
                if (response != null)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.EmailSent, AppResources.StringInfo, SydaRel.Infopoint.Mobile.Resx.AppResources.StringOK);
                }
            }
            catch (System.Exception ex)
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
    }
}
