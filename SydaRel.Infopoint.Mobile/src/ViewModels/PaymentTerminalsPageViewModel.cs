/*
 * Lets the user find and pair a Stripe card reader over Bluetooth. Arriving at the page fetches
 * the location. It starts the terminal manager once per persisted flag, then begins discovery.
 * Discovered readers are appended to Terminals, and the timeout callback offers another scan when
 * none were found. Picking a reader drops any current connection and connects to it. On success,
 * discovery stops, a software update check runs if the preference allows it, and the page
 * navigates back with a "Terminal" flag.
 */
using Acr.UserDialogs;
using Acr.UserDialogs.Infrastructure;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Stripe.Terminal.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class PaymentTerminalsPageViewModel : ViewModelBase
    {
        public DelegateCommand CommandClose { get; set; }
        public DelegateCommand<StripeTerminalReader> CommandSelected { get; private set; }

        public ObservableCollection<StripeTerminalReader> Terminals
        {
            get => _terminals;
     set
        {
 SetProperty(ref _terminals, value);
        }
        }

        /// <summary>
        /// Filled only by appending in OnReadersDiscovered; the list is never cleared here, so a
        /// rescan adds to what is already shown.
        /// </summary>
        private ObservableCollection<StripeTerminalReader> _terminals = new ObservableCollection<StripeTerminalReader>();

        private readonly IStripeTerminalService _stripeTerminalService;

        public PaymentTerminalsPageViewModel(
        INavigationService navigationService,
        IServiceClient serviceClient,
        IStorageClient storageClient,
                IStripeTerminalService stripeTerminalService)
                        : base(navigationService, serviceClient, storageClient)
        {
            _stripeTerminalService = stripeTerminalService;
            // Both commands observe CanNavigate, so they disable together while Close or Selected
            // is running.
            CommandClose = new DelegateCommand(Close).ObservesCanExecute(() => CanNavigate);
            CommandSelected = new DelegateCommand<StripeTerminalReader>(Selected).ObservesCanExecute(() => CanNavigate);
        }

        /// <summary>
        /// The base handler runs only after location lookup and discovery setup have been started.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            await InitPaymentTerminal();

            base.OnNavigatedTo(parameters);
        }

        private async Task InitPaymentTerminal()
        {
            // The location lookup must run first because it decides
            // LocalSettings.IsLocationServicesEnabled; when that is false, no reader search starts
            // and the list stays empty.
            await Utils.GetCurrentLocation();
            if (!LocalSettings.IsLocationServicesEnabled)
            {
                return;
            }

            // The flag lives in LocalSettings, so the terminal manager is initialized once rather
            // than on every visit to this page.
            if (!LocalSettings.IsTerminalConnectionInitialized)
            {
                _stripeTerminalService.InitTerminalManager(new StripeTokenFetchService());

                LocalSettings.IsTerminalConnectionInitialized = true;
            }

            UserDialogs.Instance.ShowLoading("Searching...");
            // The "Searching..." overlay stays up until OnReadersDiscovered or ScanTimeout hides
            // it.
            _stripeTerminalService.DiscoverReaders(
                new StripeDiscoveryConfiguration { TimeOut = 15, DeviceType = "Chipper2X", DiscoveyMethod = "BluetoothScan", IsSimulated = false },
                OnReadersDiscovered,
                ScanTimeout);
        }

        private async void Close()
        {
            CanNavigate = false;
            var parms = new NavigationParameters();
            // The previous page receives Terminal=true in its navigation parameters.
            parms.Add("Terminal", true);
            await NavigationService.GoBackAsync(parms);
            CanNavigate = true;
        }

        private void Selected(StripeTerminalReader reader)
        {
            CanNavigate = false;
            // Any existing reader connection is dropped first, so only one reader is connected at
            // a time.
            if (_stripeTerminalService.IsTerminalConnected)
            {
                _stripeTerminalService.DisconnectReader();
            }

            UserDialogs.Instance.ShowLoading();
            _stripeTerminalService.ConnectToReader(reader, OnReaderConnectionSuccess);
            // Navigation is re-enabled right away; the outcome arrives later through
            // OnReaderConnectionSuccess.
            CanNavigate = true;
        }

        private async void OnReaderConnectionSuccess(ReaderConnectionResult result)
        {
            // A null result counts as failure and shows an alert without a message.
            if (result?.IsConnected ?? false)
            {
                // Discovery is cancelled once a reader is connected, so no further discovery or
                // timeout callbacks are expected.
                _stripeTerminalService.CancelDiscover();
                // The preference defaults to false, so update checks run only after they are
                // enabled.
                if (Preferences.Get("TerminalSoftwareUpdate", false))
                {
                    // The callback receives either an update description, an error text, or
                    // neither; each case hides the overlay, and only a description leads to the
                    // install prompt.
                    _stripeTerminalService.CheckForSoftwareUpdate(async (description, ex) =>
                    {
                        if (!string.IsNullOrWhiteSpace(description))
                        {
                            UserDialogs.Instance.HideLoading();
                            if (await UserDialogs.Instance.ConfirmAsync(string.Format(AppMessages.PaymentTerminalUpdateFound, description), AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                            {
                                _stripeTerminalService.UpdateSoftware(OnSoftwareUpdateMessage, OnSoftwareUpdateComplete);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(ex))
                        {
                            UserDialogs.Instance.HideLoading();
                            await UserDialogs.Instance.AlertAsync(ex, AppResources.StringError, AppResources.StringOK);
                        }
                        else
                        {
                            UserDialogs.Instance.HideLoading();
                        }
                    });
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                }

                // Close runs immediately after the check starts and does not wait for its
                // callback, so the update dialogs can appear after navigating back.
                Close();
            }
            else
            {
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(result?.ErrorMessage, AppResources.StringError, AppResources.StringOK);
            }
        }

        private void OnSoftwareUpdateMessage(float percent)
        {
        }

        /// <summary>
        /// Shows the message handed over when the update finishes, as an info alert.
        /// </summary>
        private async void OnSoftwareUpdateComplete(string message)
        {
            await UserDialogs.Instance.AlertAsync(message, AppResources.StringInfo, AppResources.StringOK);
        }

        private void OnReadersDiscovered(IList<StripeTerminalReader> readers)
        {
            // A null or empty list adds nothing but still hides the overlay.
            if (readers != null && readers.Any())
            {
                foreach (var item in readers)
                {
                    Terminals.Add(item);
                }
            }

            UserDialogs.Instance.HideLoading();
        }

        private async void ScanTimeout()
        {
            UserDialogs.Instance.HideLoading();
            // The prompt appears only when no readers were found; if any exist, scanning stops.
            // Choosing Find reruns discovery with the same settings and callbacks, so the cycle
            // repeats until a reader appears or the user cancels.
            var scanMore = !Terminals.Any();
            if (scanMore)
            {
                scanMore = await UserDialogs.Instance.ConfirmAsync(
                    AppMessages.PaymentTerminalsNotFound,
                    AppResources.StringInfo,
                    AppResources.StringFind,
                    AppResources.StringCancel);
            }

            if (scanMore)
            {
                _stripeTerminalService.DiscoverReaders(
                    new StripeDiscoveryConfiguration { TimeOut = 15, DeviceType = "Chipper2X", DiscoveyMethod = "BluetoothScan", IsSimulated = false },
                    OnReadersDiscovered,
                    ScanTimeout);
            }
        }
    }
}
