// Stand-in for the card terminal binding's reader service (IStripeTerminalService and its platform
// implementation): a plain stand-in. Discovery finds only the readers in ConfiguredReaders (none by
// default); a charge is declined unless ApproveCharges is set by a test's own call. Both go back to
// their defaults when another phone starts (PhoneSettings.DataFolderChanged). Callbacks are
// posted to the caller's synchronization context (the phone's UI loop) when there is one, as a
// reader answers after the call has returned.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xamarin.Essentials;

namespace Xamarin.Stripe.Terminal.Forms
{
    /// <summary>
    /// Finds, connects and charges through a card reader.
    /// </summary>
    public interface IStripeTerminalService
    {
        bool IsTerminalConnected { get; }

        void InitTerminalManager(StripeTokenFetchService tokenFetchService);

        /// <summary>
        /// Looks for readers; <paramref name="onReadersDiscovered"/> gets those found and
        /// <paramref name="onDiscoveryTimeout"/> runs when the search ends without being cancelled.
        /// </summary>
        void DiscoverReaders(StripeDiscoveryConfiguration configuration, Action<IList<StripeTerminalReader>> onReadersDiscovered, Action onDiscoveryTimeout);

        void CancelDiscover();

        void ConnectToReader(StripeTerminalReader reader, Action<ReaderConnectionResult> onConnectionResult);

        void DisconnectReader();

        /// <summary>
        /// Reports an available update's description, or an error text; both null when the reader
        /// is up to date.
        /// </summary>
        void CheckForSoftwareUpdate(Action<string, string> onUpdateCheck);

        void UpdateSoftware(Action<float> onProgress, Action<string> onCompleted);

        /// <summary>
        /// Takes the card for the payment intent with <paramref name="clientSecret"/>;
        /// <paramref name="onSuccess"/> gets the payment method's id, <paramref name="onFailure"/>
        /// the reason it failed.
        /// </summary>
        void RetreivePaymentIntent(string clientSecret, Action<string> onSuccess, Action<string> onFailure);

        void CancelPayment();

        void RegisterConnectionMessageNotifications(Action<string> onConnectionMessage);

        void RegisterReaderMessageNotifications(Action<string> onReaderMessage);
    }

    /// <summary>
    /// The stand-in reader service.
    /// </summary>
    public class StripeTerminalService : IStripeTerminalService
    {
        private readonly object _gate = new object();
        private StripeTerminalReader _connectedReader;
        private int _discoveryNumber;
        private int _paymentNumber;
        private Action<string> _onConnectionMessage;
        private Action<string> _onReaderMessage;

        static StripeTerminalService()
        {
            PhoneSettings.DataFolderChanged += () =>
            {
                ApproveCharges = false;
                lock (ConfiguredReaders)
                {
                    ConfiguredReaders.Clear();
                }
            };
        }

        /// <summary>
        /// The readers within reach. Empty by default and for each new phone; a test adds one to
        /// make it discoverable.
        /// </summary>
        public static List<StripeTerminalReader> ConfiguredReaders { get; } = new List<StripeTerminalReader>();

        /// <summary>
        /// Whether a card presented to a connected reader is approved. False (declined) by default
        /// and for each new phone; only a test's own call sets it.
        /// </summary>
        public static bool ApproveCharges { get; set; }

        public bool IsTerminalConnected
        {
            get
            {
                lock (_gate)
                {
                    return _connectedReader != null;
                }
            }
        }

        public void InitTerminalManager(StripeTokenFetchService tokenFetchService)
        {
        }

        public void DiscoverReaders(StripeDiscoveryConfiguration configuration, Action<IList<StripeTerminalReader>> onReadersDiscovered, Action onDiscoveryTimeout)
        {
            int discovery;
            lock (_gate)
            {
                discovery = ++_discoveryNumber;
            }

            List<StripeTerminalReader> found;
            lock (ConfiguredReaders)
            {
                found = ConfiguredReaders.ToList();
            }

            Post(() =>
            {
                if (found.Count > 0 && IsCurrentDiscovery(discovery))
                {
                    onReadersDiscovered?.Invoke(found);
                }

                if (IsCurrentDiscovery(discovery))
                {
                    onDiscoveryTimeout?.Invoke();
                }
            });
        }

        public void CancelDiscover()
        {
            lock (_gate)
            {
                _discoveryNumber++;
            }
        }

        public void ConnectToReader(StripeTerminalReader reader, Action<ReaderConnectionResult> onConnectionResult)
        {
            bool inReach;
            lock (ConfiguredReaders)
            {
                inReach = reader != null && ConfiguredReaders.Contains(reader);
            }

            if (inReach)
            {
                lock (_gate)
                {
                    _connectedReader = reader;
                }
            }

            Post(() =>
            {
                if (inReach)
                {
                    _onConnectionMessage?.Invoke($"Connected to {reader.SerialNumber}");
                }

                onConnectionResult?.Invoke(inReach
                    ? new ReaderConnectionResult { IsConnected = true }
                    : new ReaderConnectionResult { IsConnected = false, ErrorMessage = "The reader is not in reach." });
            });
        }

        public void DisconnectReader()
        {
            StripeTerminalReader reader;
            lock (_gate)
            {
                reader = _connectedReader;
                _connectedReader = null;
            }

            if (reader != null)
            {
                Post(() => _onConnectionMessage?.Invoke($"Disconnected from {reader.SerialNumber}"));
            }
        }

        public void CheckForSoftwareUpdate(Action<string, string> onUpdateCheck)
        {
            var error = IsTerminalConnected ? null : "No reader is connected.";
            Post(() => onUpdateCheck?.Invoke(null, error));
        }

        public void UpdateSoftware(Action<float> onProgress, Action<string> onCompleted)
        {
            Post(() =>
            {
                onProgress?.Invoke(1f);
                onCompleted?.Invoke("The reader's software is up to date.");
            });
        }

        public void RetreivePaymentIntent(string clientSecret, Action<string> onSuccess, Action<string> onFailure)
        {
            int payment;
            lock (_gate)
            {
                payment = ++_paymentNumber;
            }

            bool connected = IsTerminalConnected;
            bool approved = ApproveCharges;
            Post(() =>
            {
                if (!IsCurrentPayment(payment))
                {
                    return;
                }

                if (!connected)
                {
                    onFailure?.Invoke("No reader is connected.");
                    return;
                }

                if (string.IsNullOrWhiteSpace(clientSecret))
                {
                    onFailure?.Invoke("The payment has no client secret.");
                    return;
                }

                _onReaderMessage?.Invoke("Insert, tap or swipe card");
                if (approved)
                {
                    onSuccess?.Invoke("pm_" + Guid.NewGuid().ToString("N"));
                }
                else
                {
                    onFailure?.Invoke("The card was declined.");
                }
            });
        }

        public void CancelPayment()
        {
            lock (_gate)
            {
                _paymentNumber++;
            }
        }

        public void RegisterConnectionMessageNotifications(Action<string> onConnectionMessage)
        {
            _onConnectionMessage = onConnectionMessage;
        }

        public void RegisterReaderMessageNotifications(Action<string> onReaderMessage)
        {
            _onReaderMessage = onReaderMessage;
        }

        private static void Post(Action action)
        {
            var context = SynchronizationContext.Current;
            if (context != null)
            {
                context.Post(state => action(), null);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(state => action());
            }
        }

        private bool IsCurrentDiscovery(int discovery)
        {
            lock (_gate)
            {
                return discovery == _discoveryNumber;
            }
        }

        private bool IsCurrentPayment(int payment)
        {
            lock (_gate)
            {
                return payment == _paymentNumber;
            }
        }
    }
}
